/*
 * Drives the view where the user names scanned files by subject, year and month before a scan
 * starts. Each input writes straight into ConfigManager, and the filename and folder previews are
 * read back from ConfigManager after every change. OnShow must run before the view is used: it
 * clears those values, rebuilds the year list and the month menu, and sets the localized texts.
 * The year list holds decade labels, years and blank spacer rows. Custom years the user typed are
 * saved and later inserted into it in order. Starting a scan validates the year, stores the inputs
 * and switches to the progress view only when a job is created.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using FastFotoCore.Config;
using FastFotoCore.Localization;
using FastFotoCore;
using FastFotoCore.ScanJob;
using FastFotoCore.Ui;
using System.Linq;

namespace FastFotoMac
{
	public partial class ViewScanNameFile : NSView
	{
		/// <summary>
		/// The blank first entry lets the user choose no month or season; the separator entry
		/// becomes a menu separator rather than an item.
		/// </summary>
		private static List<string> _allMonths = new List<string>()
		{
			String.Empty,
			"spring",
			"summer",
			"autumn",
			"winter",
			_separator,
			"january",
			"february",
			"march",
			"april",
			"may",
			"june",
			"july",
			"august",
			"september",
			"october",
			"november",
			"december"
		};

		/// <summary>
		/// Newest first, with a decade label such as "2020s" ahead of its years; blank strings are
		/// spacer rows that the sort in AddCustomYear skips.
		/// </summary>
		private List<string> _allYears;
		const string _separator = "+";


		#region Constructors

		// Called when created from unmanaged code
		public ViewScanNameFile(IntPtr handle) : base(handle) {
			Initialize();
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ViewScanNameFile(NSCoder coder) : base(coder) {
			Initialize();
		}
		
		// Shared initialization code
		void Initialize() {
		}

		#endregion

		public override void AwakeFromNib()
		{
			// Typing and picking from the list are handled separately, since a pick is only
			// readable after the list has closed.
			comboBoxYears.Changed += OnYearChanged;
			comboBoxYears.WillDismiss += OnYearSelectionChanged;
			textFieldSubject.Changed += OnSubjectChanged;
		}

		/// <summary>
		/// Values are cleared here on every show, so nothing from an earlier naming carries over.
		/// </summary>
		public void OnShow()
		{
			//they specifically requested that this feature have no memory 
			ConfigManager.photoPrefixMonth = string.Empty;
			ConfigManager.photoPrefixYear = string.Empty;
			ConfigManager.photoPrefixSubject = string.Empty;
			ConfigManager.dateTag = null;

			Window.ContentView.WantsLayer = true;
			Window.ContentView.Layer.BackgroundColor = NSColor.White.CGColor;

			textFieldSubject.StringValue = string.Empty;

			// The list must be rebuilt before the data source is created, because the data source
			// keeps a reference to this list object and sees later inserts made by AddCustomYear.
			RecreateYearsList();
			comboBoxYears.UsesDataSource = true;
			comboBoxYears.Completes = true;
			comboBoxYears.DataSource = new CountryDataSource(_allYears);
			comboBoxYears.StringValue = string.Empty;

			menuMonths.RemoveAllItems();
			foreach (string itMonth in _allMonths)
			{
				if (itMonth != _separator)
				{
					// The English key is stored in the closure and written to ConfigManager, while
					// only the label is localized; the blank entry gets a blank label.
					string strLocalizedMonth = (itMonth != String.Empty) ? LocalizationManager.GetLocalizedString(itMonth) : String.Empty;
					NSMenuItem menuItem = new NSMenuItem(strLocalizedMonth, (sender, e) =>
					{
						ConfigManager.photoPrefixMonth = itMonth;
						UpdatePreviews();
					});
					menuMonths.AddItem(menuItem);
				}
				else
				{
					menuMonths.AddItem(NSMenuItem.SeparatorItem);
				}
			}

			buttonBeginScanning.Title = LocalizationManager.GetLocalizedString("button_scan");
			labelNameYourFiles.StringValue = LocalizationManager.GetLocalizedString("label_name_your_files");
			labelCompleteFieldsBelow.StringValue = LocalizationManager.GetLocalizedString("label_complete_fields_below");
			labelSubject.StringValue = LocalizationManager.GetLocalizedString("label_subject");
			labelYearTaken.StringValue = LocalizationManager.GetLocalizedString("label_year_taken");
			labelMonthTaken.StringValue = LocalizationManager.GetLocalizedString("label_month_taken");
			hintWrongError.StringValue = LocalizationManager.GetLocalizedString("hint_wrong_year");

			labelTitleFolderPreview.StringValue = LocalizationManager.GetLocalizedString("label_folder_name_preview");
			checkboxCreateCustomSubfolder.Title = LocalizationManager.GetLocalizedString("button_create_custom_folder");
			labelExampleExplanation.StringValue = LocalizationManager.GetLocalizedString("tooltip_filename_preview");

			UpdatePreviews();
			// The checkbox means "do not show", so it is on when the setting is false.
			checkboxNotShowViewNameFile.State = ConfigManager.shouldShowViewNameFile ? NSCellStateValue.Off : NSCellStateValue.On;
			checkboxNotShowViewNameFile.Title = LocalizationManager.GetLocalizedString("button_not_prompt_name_files");
			UpdateCheckboxMonthsAndHintState();

			buttonBeginScanning.WantsLayer = true;
			// The button is drawn through its layer, and its title is rebuilt as an attributed
			// string to get white, centred text on that background.
			buttonBeginScanning.Layer.BackgroundColor = NSColor.FromRgb(0.0784313725f, 0.466666667f, 0.835294118f).CGColor;
			NSMutableAttributedString titleAttributes = new NSMutableAttributedString(buttonBeginScanning.Title);
			titleAttributes.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.FromRgb(1f, 1f, 1f), new NSRange(0, titleAttributes.Length));
			titleAttributes.SetAlignment(NSTextAlignment.Center, new NSRange(0, titleAttributes.Length));
			buttonBeginScanning.AttributedTitle = titleAttributes;
		}

		private void OnSubjectChanged(object sender, EventArgs e)
		{
			// The value is read back after it is stored, and the field is overwritten only when
			// ConfigManager returns something different, so the field shows what was actually
			// kept.
			ConfigManager.photoPrefixSubject = textFieldSubject.StringValue;
			string updatedSubject = ConfigManager.photoPrefixSubject;
			if (!updatedSubject.Equals(textFieldSubject.StringValue))
			{
				textFieldSubject.StringValue = updatedSubject;
			}
			UpdatePreviews();
		}

		private void OnYearChanged(object sender, EventArgs e)
		{
			// A partial or invalid entry such as "19" is stored as empty, which disables the month
			// menu until a full valid year is typed.
			string updatedYear = (StringUtility.IsYearValid(comboBoxYears.StringValue)) ? comboBoxYears.StringValue : String.Empty;
			ConfigManager.photoPrefixYear = updatedYear;
			
			UpdateCheckboxMonthsAndHintState();
			UpdatePreviews();
		}

		private void OnYearSelectionChanged(object sender, EventArgs e)
		{
			//comboBoxSelectionDidChange is too early to pick up the selection in the combobox
			//so a slight delay is needed here.
			Task.Run(async () =>
			{
				await Task.Delay(10);
				// Control returns to the main thread because the combo box and labels are AppKit
				// objects.
				BeginInvokeOnMainThread(ApplyYearSelection);
			});
		}

		private void ApplyYearSelection()
		{
			// Validated as in OnYearChanged, since the text may still be a partial year typed before
			// the list was opened and closed without a pick.
			ConfigManager.photoPrefixYear = (StringUtility.IsYearValid(comboBoxYears.StringValue)) ? comboBoxYears.StringValue : String.Empty;
			//Remove the selection if the input is blank or not a year
			if (ConfigManager.photoPrefixYear == String.Empty)
			{
				// The index of the current selection is dropped so the blank or invalid text is
				// not tied to a list row.
				comboBoxYears.DeselectItem(comboBoxYears.SelectedIndex);
			}
			UpdateCheckboxMonthsAndHintState();
			UpdatePreviews();
		}

		private void UpdatePreviews()
		{
			// Both previews are computed by ConfigManager, so this must follow every change to the
			// naming values.
			labelFilenamePreview.StringValue = ConfigManager.labelTextFilenameExample;
			labelFolderPreview.StringValue = ConfigManager.actualPathToSavePhoto;
		}

		private void UpdateCheckboxMonthsAndHintState()
		{
			checkBoxMonths.Enabled = !String.IsNullOrEmpty(ConfigManager.photoPrefixYear);
			// The hint stays hidden while fewer than four characters are typed and appears only
			// for a longer entry that is not a valid year, so "19" shows nothing but an invalid
			// five-character entry does.
			hintWrongError.Hidden = (comboBoxYears.StringValue.Length < 4 || StringUtility.IsYearValid(comboBoxYears.StringValue));
		}

		[Action("OnClickBeginScanning:")]
		private void OnClickBeginScanning(NSObject sender)
		{
			// An empty year is allowed and means the files get no year.
			string selectedYear = comboBoxYears.StringValue;
			// Validate Input Year
			if (string.IsNullOrEmpty(selectedYear) || StringUtility.IsYearValid(selectedYear))
			{
				if (!string.IsNullOrEmpty(selectedYear) && !_allYears.Contains(selectedYear))
				{
					// A new valid year is inserted into the live list and saved, so
					// RecreateYearsList will include it the next time the view is shown.
					AddCustomYear(selectedYear);
					ConfigManager.SavePhotoPrefixCustomYear(selectedYear);
				}
				ConfigManager.photoPrefixYear = selectedYear;
				ConfigManager.photoPrefixSubject = textFieldSubject.StringValue;

				// A null job means the scan did not start, and the view stays in place.
				if (ScanJob.StartScanJob() != null)
				{
					UiManager.instance.ShowView("scan_progress", "window_scan");
				}
			}
			else
			{
				hintWrongError.Hidden = false;
			}
		}

		[Action("OnClickNotShowViewNameFile:")]
		private void OnClickNotShowViewNameFile(NSObject sender)
		{
			// On means "do not prompt again", so the setting is stored as its inverse.
			ConfigManager.shouldShowViewNameFile = checkboxNotShowViewNameFile.State == NSCellStateValue.Off;
		}


		[Action("OnClickCreateCustomSubfolder:")]
		private void OnClickCreateCustomSubfolder(NSObject sender)
		{
			ConfigManager.shouldCreateCustomSubfolder = checkboxCreateCustomSubfolder.State == NSCellStateValue.On;
			UpdatePreviews();
		}

		private void RecreateYearsList()
		{
			_allYears = new List<string>();
			// With a current year of 2024 the list begins "2020s", "2024" … "2020", "", "2010s",
			// "2019" …; the decade label is added once before its first year.
			for (int year = DateTime.Now.Year; year >= ConfigConstant.minimumYearComboboxYears; year--)
			{
				var decade = (year - (year % 10)) + "s";
				if (!_allYears.Contains(decade))
				{
					_allYears.Add(decade);
				}
				_allYears.Add(year.ToString());
				// A spacer follows each year ending in zero, except at the minimum year, so no
				// spacer ends the generated range.
				if (year % 10 == 0 && year > ConfigConstant.minimumYearComboboxYears)
				{
					_allYears.Add(String.Empty);
				}
			}

			var strCustomYears = ConfigManager.photoPrefixCustomYears;
			if (strCustomYears.Length > 0)
			{
				// A single spacer separates the generated years from the custom ones.
				_allYears.Add(String.Empty);
			}
			foreach (var strCustomYear in strCustomYears)
			{
				// Saved entries that no longer pass validation are skipped.
				if (!StringUtility.IsYearValid(strCustomYear))
				{
					continue;
				}
				AddCustomYear(strCustomYear);
			}
		}

		private void AddCustomYear(string strCustomYear)
		{
			// Only the first four characters are parsed, so a year like "2025" and a decade label
			// like "1950s" both sort by their numeric part.
			int intCustomYear = int.Parse(strCustomYear.Substring(0, 4));
			int yearsIndexCurrent = 0;

			for (; yearsIndexCurrent < _allYears.Count; yearsIndexCurrent = yearsIndexCurrent + 1)
			{
				if (_allYears[yearsIndexCurrent] == String.Empty)
				{
					continue; //skip empty buffers 
				}
				var currentEntryYear = int.Parse(_allYears[yearsIndexCurrent].Substring(0, 4));
				//if custom year is more current than current entry year, or it is same but specific year is typed after unknown year, break
				if (strCustomYear.Length == 4 && (intCustomYear < currentEntryYear || (intCustomYear - (intCustomYear % 10) == currentEntryYear && _allYears[yearsIndexCurrent].Length == 5)))
				{
					continue;
				}
				//if custom year is unknown but it's more current than current entry year, break
				if (strCustomYear.Length == 5 && (intCustomYear < currentEntryYear - (currentEntryYear % 10)))
				{
					continue;
				}
				break;
			}
			// When no entry stops the scan, the index equals the count and the year is appended.
			_allYears.Insert(yearsIndexCurrent, strCustomYear);
		}

		/// <summary>
		/// Serves the year list to the combo box, with case-insensitive completion and lookup.
		/// </summary>
		private class CountryDataSource : NSComboBoxDataSource
		{
			private List<string> _items;

			public CountryDataSource(List<string> items) : base()
			{
				this._items = items;
			}

			public override string CompletedString(NSComboBox comboBox, string uncompletedString)
			{
				// Returns the first non-blank entry in list order that starts with the typed text,
				// or null if none does; because labels come before their years, typing "19"
				// completes to the latest 1900s decade label in the list.
				return this._items.Find((string xCompletedString) =>
					!string.IsNullOrEmpty(xCompletedString) && xCompletedString.StartsWith(uncompletedString, StringComparison.InvariantCultureIgnoreCase));
			}

			public override nint IndexOfItem(NSComboBox comboBox, string value)
			{
				// Returns -1 when no entry matches; blank spacer rows never match.
				var valueIndex = this._items.FindIndex((string xItem) =>
					(xItem == null && value == null) || (!string.IsNullOrEmpty(xItem) && xItem.Equals(value, StringComparison.InvariantCultureIgnoreCase)));
				return valueIndex;
			}

			public override nint ItemCount(NSComboBox comboBox)
			{
				return _items.Count;
			}

			public override NSObject ObjectValueForItem(NSComboBox comboBox, nint index)
			{
				// An index outside the list yields an empty string, and spacer rows also show as
				// blank rows.
				return index >= 0 && index < _items.Count ? NSObject.FromObject(_items[(int)index]) : new NSString("");
			}
		}
	}
}
