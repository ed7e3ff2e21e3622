using AppKit;
using Foundation;

namespace FastFotoMac
{
	[Register("ViewScanNameFile")]
	partial class ViewScanNameFile
	{
		[Outlet]
		AppKit.NSButton buttonBeginScanning { get; set; }

		[Outlet]
		AppKit.NSButton checkboxCreateCustomSubfolder { get; set; }

		[Outlet]
		AppKit.NSPopUpButton checkBoxMonths { get; set; }

		[Outlet]
		AppKit.NSButton checkboxNotShowViewNameFile { get; set; }

		[Outlet]
		AppKit.NSComboBox comboBoxSubject { get; set; }

		[Outlet]
		AppKit.NSComboBox comboBoxYears { get; set; }

		[Outlet]
		AppKit.NSTextField hintWrongError { get; set; }

		[Outlet]
		AppKit.NSTextField labelCompleteFieldsBelow { get; set; }

		[Outlet]
		AppKit.NSTextField labelExampleExplanation { get; set; }

		[Outlet]
		AppKit.NSTextField labelFilenamePreview { get; set; }

		[Outlet]
		AppKit.NSTextField labelFolderPreview { get; set; }

		[Outlet]
		AppKit.NSTextField labelMonthTaken { get; set; }

		[Outlet]
		AppKit.NSTextField labelNameYourFiles { get; set; }

		[Outlet]
		AppKit.NSTextField labelSubject { get; set; }

		[Outlet]
		AppKit.NSTextField labelTitleFolderPreview { get; set; }

		[Outlet]
		AppKit.NSTextField labelYearTaken { get; set; }

		[Outlet]
		AppKit.NSMenu menuMonths { get; set; }

		[Outlet]
		AppKit.NSTextField textFieldSubject { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (buttonBeginScanning != null)
			{
				buttonBeginScanning.Dispose();
				buttonBeginScanning = null;
			}

			if (checkboxCreateCustomSubfolder != null)
			{
				checkboxCreateCustomSubfolder.Dispose();
				checkboxCreateCustomSubfolder = null;
			}

			if (checkBoxMonths != null)
			{
				checkBoxMonths.Dispose();
				checkBoxMonths = null;
			}

			if (checkboxNotShowViewNameFile != null)
			{
				checkboxNotShowViewNameFile.Dispose();
				checkboxNotShowViewNameFile = null;
			}

			if (comboBoxSubject != null)
			{
				comboBoxSubject.Dispose();
				comboBoxSubject = null;
			}

			if (comboBoxYears != null)
			{
				comboBoxYears.Dispose();
				comboBoxYears = null;
			}

			if (hintWrongError != null)
			{
				hintWrongError.Dispose();
				hintWrongError = null;
			}

			if (labelCompleteFieldsBelow != null)
			{
				labelCompleteFieldsBelow.Dispose();
				labelCompleteFieldsBelow = null;
			}

			if (labelFilenamePreview != null)
			{
				labelFilenamePreview.Dispose();
				labelFilenamePreview = null;
			}

			if (labelFolderPreview != null)
			{
				labelFolderPreview.Dispose();
				labelFolderPreview = null;
			}

			if (labelMonthTaken != null)
			{
				labelMonthTaken.Dispose();
				labelMonthTaken = null;
			}

			if (labelNameYourFiles != null)
			{
				labelNameYourFiles.Dispose();
				labelNameYourFiles = null;
			}

			if (labelSubject != null)
			{
				labelSubject.Dispose();
				labelSubject = null;
			}

			if (labelTitleFolderPreview != null)
			{
				labelTitleFolderPreview.Dispose();
				labelTitleFolderPreview = null;
			}

			if (labelYearTaken != null)
			{
				labelYearTaken.Dispose();
				labelYearTaken = null;
			}

			if (menuMonths != null)
			{
				menuMonths.Dispose();
				menuMonths = null;
			}

			if (textFieldSubject != null)
			{
				textFieldSubject.Dispose();
				textFieldSubject = null;
			}

			if (labelExampleExplanation != null)
			{
				labelExampleExplanation.Dispose();
				labelExampleExplanation = null;
			}
		}
	}
}
