/*
 * Provides a date picker for tagging photos, with a year combo box, a month or season popup and a
 * day popup. OnShow clears the shared ConfigManager prefix fields, rebuilds the year list and
 * month menu, and localizes the labels. Typing or picking a year, or choosing a month, writes into
 * ConfigManager and refreshes the day menu through UpdateCheckboxMonthsAndHintState and
 * UpdateDate. SelectedDate turns the three controls into a UTC date only when all three hold
 * usable values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AppKit;
using CoreGraphics;
using Foundation;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.Localization;
using FastFotoCore.Ui;

namespace FastFotoMac.View
{
	[Register("ViewAddDateTag")]
	public class ViewAddDateTag : NSView
	{
		public ViewAddDateTag(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public ViewAddDateTag(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		void Initialize()
		{
		}

		public override void AwakeFromNib()
		{
			// Changed fires while the user types. WillDismiss fires when the drop-down list closes
			// and is handled with a delay.
			comboBoxYears.Changed += OnYearChanged;
			comboBoxYears.WillDismiss += OnYearSelectionChanged;
		}

		public void OnShow()
		{
			// Clears the shared prefix state on every show so values from the previous use do not
			// carry over.
			ConfigManager.photoPrefixSubject = ConfigManager.photoPrefixYear = ConfigManager.photoPrefixMonth = string.Empty;
			ConfigManager.dateTag = null;

			Window.ContentView.WantsLayer = true;
			Window.ContentView.Layer.BackgroundColor = NSColor.White.CGColor;
			RecreateYearsList();

			comboBoxYears.UsesDataSource = true;
			comboBoxYears.Completes = true;
			// Must follow RecreateYearsList, which replaces _allYears with a new list. The data
			// source keeps the reference it is given.
			comboBoxYears.DataSource = new CountryDataSource(_allYears);
			comboBoxYears.StringValue = string.Empty;

			menuMonths.RemoveAllItems();
			foreach (string itMonth in _allMonths)
			{
				// The "+" marker becomes a menu separator. Every other entry, including the blank
				// one, becomes a selectable item.
				if (itMonth != _separator)
				{
					string localizedMonth = itMonth != "" ? LocalizationManager.GetLocalizedString(itMonth) : "";
					NSMenuItem menuItemMonth = new NSMenuItem(localizedMonth, delegate (object sender, EventArgs e)
					{
						ConfigManager.photoPrefixMonth = itMonth;
						UpdateDate();
					});

					if(! string.IsNullOrEmpty(itMonth))
					{
						// Tags come from ConfigManager.dictMonthsNameToNumber. The blank item
						// keeps the default tag 0, which UpdateDate and SelectedDate reject as a
						// month.
						int month = ConfigManager.dictMonthsNameToNumber[itMonth];
						menuItemMonth.Tag = month;
					}

					menuMonths.AddItem(menuItemMonth);
				}
				else
				{
					menuMonths.AddItem(NSMenuItem.SeparatorItem);
				}
			}

			labelYearTaken.StringValue = LocalizationManager.GetLocalizedString("label_year_taken");
            labelMonthTaken.StringValue = LocalizationManager.GetLocalizedString("label_month_taken");
			hintWrongError.StringValue = LocalizationManager.GetLocalizedString("hint_wrong_year");

			buttonOK.Title = LocalizationManager.GetLocalizedString("button_ok");
			buttonCancel.Title = LocalizationManager.GetLocalizedString("button_cancel");

            UpdateCheckboxMonthsAndHintState();
			UpdateDate();
		}

		/// <summary>
		/// Returns null unless the whole year text parses as an integer, the month tag is 1 to 12
		/// and the day tag is 1 to 31. "1995" with tag 7 and day 14 gives 14 July 1995 UTC, while
		/// "1990s" fails to parse and gives null.
		/// </summary>
		public DateTime? SelectedDate {
			get {
				string year = comboBoxYears.StringValue.ToString();
				int yearTaken;
				if (! string.IsNullOrEmpty(year) && int.TryParse(year, out yearTaken))
				{
					var monthTaken = checkBoxMonths.SelectedTag;
					if(1 <= monthTaken && monthTaken <= 12)
					{
						int monthInt = (int)monthTaken;
						int dayTaken = (int)popupButtonDays.SelectedTag;
						if(1 <= dayTaken && dayTaken <= 31)
						{
							return new DateTime(yearTaken, monthInt, dayTaken, 0, 0, 0, DateTimeKind.Utc);
						}
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Order of the month menu: a blank entry, the seasons, the separator marker, then the
		/// twelve months.
		/// </summary>
		static List<string> _allMonths = new List<string>() {
			"",
			"spring", "summer", "autumn", "winter",
			_separator,
			"january", "february", "march", "april", "may", "june",
			"july", "august", "september", "october", "november", "december"
		};

		/// <summary>
		/// Serves _allYears to the combo box. Completion and lookup ignore case and skip blank
		/// entries.
		/// </summary>
		private class CountryDataSource : NSComboBoxDataSource
		{
			private List<string> _items;

			public CountryDataSource(List<string> items)
			{
				_items = items;
			}

			public override string CompletedString(NSComboBox comboBox, string uncompletedString)
			{
				// Returns the first match in list order, or null for none. Decade labels come
				// before their years, so typing "198" completes to "1980s" rather than "1989".
				return _items.Find(delegate (string xCompletedString) {
					return ! string.IsNullOrEmpty(xCompletedString) && xCompletedString.StartsWith(uncompletedString, StringComparison.InvariantCultureIgnoreCase);
				});
			}

			public override nint IndexOfItem(NSComboBox comboBox, string value)
			{
				int index = _items.FindIndex(delegate (string xItem) {
                    // Blank strings never match, so separator entries cannot be found by value.
                    return (xItem == null && value == null) || (! string.IsNullOrEmpty(xItem) && xItem.Equals(value, StringComparison.InvariantCultureIgnoreCase));
				});
				return index;
			}

			public override nint ItemCount(NSComboBox comboBox)
			{
				return _items.Count;
			}

			public override NSObject ObjectValueForItem(NSComboBox comboBox, nint index)
			{
				// An out-of-range index yields an empty string instead of throwing.
				return index >= 0 && index < _items.Count ? FromObject(_items[(int)index]) : new NSString("");
			}
		}

		/// <summary>
		/// Stores the combo text as it stands, with no validity check. Clearing it also drops the
		/// list selection.
		/// </summary>
		void ApplySelectedYear()
		{
			ConfigManager.photoPrefixYear = comboBoxYears.StringValue;

			if(ConfigManager.photoPrefixYear == string.Empty)
			{
				comboBoxYears.DeselectItem(comboBoxYears.SelectedIndex);
			}

			UpdateCheckboxMonthsAndHintState();
		}

		private void OnYearChanged(object sender, EventArgs e)
		{
			// Year text that fails validation is stored as an empty string.
			string yearTaken = StringUtility.IsYearValid(comboBoxYears.StringValue) ? comboBoxYears.StringValue : string.Empty;
			ConfigManager.photoPrefixYear = yearTaken;

			UpdateCheckboxMonthsAndHintState();
		}

		private void OnYearSelectionChanged(object sender, EventArgs e)
		{
			// Waits about 10 ms and returns to the main thread, so ApplySelectedYear reads the
			// combo text after the dismissal has been handled rather than inside the WillDismiss
			// notification.
			Task.Run (async () =>
			{
				await Task.Delay(10);
				BeginInvokeOnMainThread(ApplySelectedYear);
			});
		}

		[Action("OnClickRemoveDate:")]
		private void OnClickRemoveDate(Foundation.NSObject sender)
		{
			comboBoxYears.StringValue = string.Empty;
			// With the year cleared as well, the refresh disables the month popup and leaves the
			// day menu empty.
			checkBoxMonths.SelectItem((NSMenuItem)null);
			UpdateCheckboxMonthsAndHintState();
		}

		private void UpdateCheckboxMonthsAndHintState()
		{
			// Only an empty year disables the month popup; invalid text does not. The hint stays
			// hidden below four characters, so a partly typed year shows no error.
			checkBoxMonths.Enabled = ! string.IsNullOrEmpty(comboBoxYears.StringValue.ToString());
			hintWrongError.Hidden = comboBoxYears.StringValue.Length < 4 || StringUtility.IsYearValid(comboBoxYears.StringValue);
			UpdateDate();
		}

		private void UpdateDate()
		{
			menuDays.RemoveAllItems();

			int yearTakenInt, monthTakenInt;
			nint monthTaken = checkBoxMonths.SelectedTag;
			nint dayTaken = popupButtonDays.SelectedTag;
			// Only the first four characters are parsed, so the decade entry "1990s" counts as
			// 1990 when the days are counted.
			if (! string.IsNullOrEmpty(comboBoxYears.StringValue.ToString()) && comboBoxYears.StringValue.Length >= 4 && int.TryParse(comboBoxYears.StringValue.ToString().Substring(0, 4), out yearTakenInt) && 1 <= monthTaken && monthTaken <= 12)
			{
				monthTakenInt = (int)monthTaken;

				// Adds days 1 to DaysInMonth inclusive, e.g. 29 items for "2024" with tag 2.
				for (int day = 1; day < DateTime.DaysInMonth(yearTakenInt, monthTakenInt) + 1; ++day)
				{
					var dayMenuItem = new NSMenuItem(day.ToString());
					dayMenuItem.Tag = day;
					menuDays.AddItem(dayMenuItem);
				}

				// If the day tag read earlier is not in the new menu, the last day is chosen
				// instead, e.g. 28 after switching to a 28-day February.
				if(menuDays.ItemWithTag(dayTaken) == null)
				{
					dayTaken = menuDays.ItemArray().Last().Tag;
				}

				popupButtonDays.SelectItemWithTag(dayTaken);
			}

			// The day popup is enabled whenever any month item is selected, even one that produced
			// no days.
			popupButtonDays.Enabled = ! (checkBoxMonths.SelectedItem == null);
		}

		/// <summary>
		/// Builds the years from the current year down to ConfigConstant.minimumYearComboboxYears.
		/// Each decade label comes before its years, and a blank follows every year ending in 0
		/// except the minimum, e.g. "2010s", "2012", "2011", "2010", "".
		/// </summary>
		private void RecreateYearsList()
		{
			_allYears = new List<string>();

			int currentYear = DateTime.Now.Year;
			for (int year = currentYear; year >= ConfigConstant.minimumYearComboboxYears; --year)
			{
				string lastDigitZeroed = (year - year % 10) + "s";
				if (! _allYears.Contains(lastDigitZeroed))
				{
					_allYears.Add(lastDigitZeroed);
				}
				_allYears.Add(year.ToString());

				if (year % 10 == 0 && year > ConfigConstant.minimumYearComboboxYears)
					_allYears.Add("");
			}

			var customYears = ConfigManager.photoPrefixCustomYears;
			// A blank entry follows the built-in years whenever custom years exist.
			if(customYears.Length > 0)
			{
				_allYears.Add("");
			}

			foreach(var itCustomYear in customYears)
			{
				if (StringUtility.IsYearValid(itCustomYear))
				{
					AddCustomYear(itCustomYear);
				}
			}
		}

		/// <summary>
		/// Custom years are inserted in the order given. A 4-character year moves past every entry
		/// with a later year and past its own decade label. A 5-character entry moves past entries
		/// from later decades only. With the list ending "1960", "", adding "1955" is appended, and
		/// a later "1950s" stops at "1955" and goes before it.
		/// </summary>
		private void AddCustomYear(string strCustomYear)
		{
			int customYear = int.Parse(strCustomYear.Substring(0, 4));
			int i = 0;
			while (i < _allYears.Count)
			{
				if (_allYears[i] == "")
				{
					i++;
					continue;
				}

				int itYear = int.Parse(_allYears[i].Substring(0, 4));
				if (strCustomYear.Length == 4)
				{
					if (customYear < itYear || (customYear - (customYear % 10) == itYear && _allYears[i].Length == 5))
					{
						i++;
						continue;
					}
				}

				if (strCustomYear.Length == 5 && customYear < (itYear - (itYear % 10)))
				{
					i++;
					continue;
				}

				break;
			}

			_allYears.Insert(i, strCustomYear);
		}

		/// <summary>
		/// Replaced on each OnShow by RecreateYearsList.
		/// </summary>
		private List<string> _allYears;
		/// <summary>
		/// Marker in _allMonths that OnShow turns into a separator item.
		/// </summary>
		private const string _separator = "+";

		[Outlet]
		AppKit.NSButton buttonCancel { get; set; }

		[Outlet]
		AppKit.NSButton buttonOK { get; set; }

		[Outlet]
		AppKit.NSButton buttonRemoveDate { get; set; }

		[Outlet]
		AppKit.NSPopUpButton checkBoxMonths { get; set; }

		[Outlet]
		AppKit.NSComboBox comboBoxYears { get; set; }

		[Outlet]
		AppKit.NSTextField hintWrongError { get; set; }

		[Outlet]
		AppKit.NSTextField labelMonthTaken { get; set; }

		[Outlet]
		AppKit.NSTextField labelYearTaken { get; set; }

		/// <summary>
		/// Rebuilt by UpdateDate, and its item tags are the day numbers.
		/// </summary>
		[Outlet]
		AppKit.NSMenu menuDays { get; set; }

		[Outlet]
		AppKit.NSMenu menuMonths { get; set; }

		[Outlet]
		AppKit.NSPopUpButton popupButtonDays { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (buttonCancel != null) {
				buttonCancel.Dispose ();
				buttonCancel = null;
			}

			if (buttonOK != null) {
				buttonOK.Dispose ();
				buttonOK = null;
			}

			if (buttonRemoveDate != null) {
				buttonRemoveDate.Dispose ();
				buttonRemoveDate = null;
			}

			if (checkBoxMonths != null) {
				checkBoxMonths.Dispose ();
				checkBoxMonths = null;
			}

			if (comboBoxYears != null) {
				comboBoxYears.Dispose ();
				comboBoxYears = null;
			}

			if (hintWrongError != null) {
				hintWrongError.Dispose ();
				hintWrongError = null;
			}

			if (labelMonthTaken != null) {
				labelMonthTaken.Dispose ();
				labelMonthTaken = null;
			}

			if (labelYearTaken != null) {
				labelYearTaken.Dispose ();
				labelYearTaken = null;
			}

			if (menuMonths != null) {
				menuMonths.Dispose ();
				menuMonths = null;
			}

			if (menuDays != null) {
				menuDays.Dispose ();
				menuDays = null;
			}

			if (popupButtonDays != null) {
				popupButtonDays.Dispose ();
				popupButtonDays = null;
			}
		}
	}
}
