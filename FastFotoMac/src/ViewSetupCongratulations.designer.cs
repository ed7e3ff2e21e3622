using Foundation;

namespace FastFotoMac
{
    [Register ("ViewSetupCongratulations")]
    partial class ViewSetupCongratulations
    {
        [Outlet]
        AppKit.NSButton buttonOk { get; set; }

        [Outlet]
        AppKit.NSTextField labelCongratulations { get; set; }

        [Outlet]
        AppKit.NSTextField labelInstruction { get; set; }

        [Outlet]
        AppKit.NSTextField labelParagraphFour { get; set; }

        [Outlet]
        AppKit.NSTextField labelParagraphOne { get; set; }

        [Outlet]
        AppKit.NSTextField labelParagraphThree { get; set; }

        [Outlet]
        AppKit.NSTextField labelParagraphTwo { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (labelInstruction != null) {
                labelInstruction.Dispose ();
                labelInstruction = null;
            }

            if (labelParagraphFour != null) {
                labelParagraphFour.Dispose ();
                labelParagraphFour = null;
            }

            if (labelParagraphOne != null) {
                labelParagraphOne.Dispose ();
                labelParagraphOne = null;
            }

            if (labelParagraphThree != null) {
                labelParagraphThree.Dispose ();
                labelParagraphThree = null;
            }

            if (labelParagraphTwo != null) {
                labelParagraphTwo.Dispose ();
                labelParagraphTwo = null;
            }

            if (labelCongratulations != null) {
                labelCongratulations.Dispose ();
                labelCongratulations = null;
            }

            if (buttonOk != null) {
                buttonOk.Dispose ();
                buttonOk = null;
            }
        }
    }
}
