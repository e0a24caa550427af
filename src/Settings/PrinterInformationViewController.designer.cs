using Foundation;
using System.CodeDom.Compiler;

namespace Settings
{
    partial class PrinterInformationViewController
    {
        [Outlet]
        AppKit.NSTextField AutoOffLabel { get; set; }

        [Outlet]
        AppKit.NSPopUpButton AutoOffPopup { get; set; }

        [Outlet]
        Gotham_CustomControls.ProgressIndicator DetailsWait { get; set; }

        [Outlet]
        AppKit.NSTableView InfoTable { get; set; }

        [Outlet]
        AppKit.NSTextField LanguageLabel { get; set; }

        [Outlet]
        AppKit.NSPopUpButton LanguagePopup { get; set; }

        [Outlet]
        AppKit.NSTextField NoteDetailTextView { get; set; }

        [Outlet]
        AppKit.NSTextField NoteTextView { get; set; }

        [Outlet]
        Gotham_CustomControls.ProgressIndicator PreferencesWait { get; set; }

        [Outlet]
        AppKit.NSTextField RegionLabel { get; set; }

        [Outlet]
        AppKit.NSPopUpButton RegionPopup { get; set; }

        [Outlet]
        Gotham_CustomControls.HyperLinkText RegisterHyperLink { get; set; }

        [Outlet]
        AppKit.NSTextField TitleTextView { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (AutoOffLabel != null) {
                AutoOffLabel.Dispose ();
                AutoOffLabel = null;
            }

            if (AutoOffPopup != null) {
                AutoOffPopup.Dispose ();
                AutoOffPopup = null;
            }

            if (DetailsWait != null) {
                DetailsWait.Dispose ();
                DetailsWait = null;
            }

            if (InfoTable != null) {
                InfoTable.Dispose ();
                InfoTable = null;
            }

            if (LanguageLabel != null) {
                LanguageLabel.Dispose ();
                LanguageLabel = null;
            }

            if (LanguagePopup != null) {
                LanguagePopup.Dispose ();
                LanguagePopup = null;
            }

            if (NoteDetailTextView != null) {
                NoteDetailTextView.Dispose ();
                NoteDetailTextView = null;
            }

            if (NoteTextView != null) {
                NoteTextView.Dispose ();
                NoteTextView = null;
            }

            if (PreferencesWait != null) {
                PreferencesWait.Dispose ();
                PreferencesWait = null;
            }

            if (RegionLabel != null) {
                RegionLabel.Dispose ();
                RegionLabel = null;
            }

            if (RegionPopup != null) {
                RegionPopup.Dispose ();
                RegionPopup = null;
            }

            if (RegisterHyperLink != null) {
                RegisterHyperLink.Dispose ();
                RegisterHyperLink = null;
            }

            if (TitleTextView != null) {
                TitleTextView.Dispose ();
                TitleTextView = null;
            }
        }
    }
}
