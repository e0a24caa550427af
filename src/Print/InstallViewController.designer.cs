using Foundation;

namespace Print
{
    [Register("InstallViewController")]
    partial class InstallViewController
    {
        [Outlet]
        Gotham_CustomControls.GreyButtonWithText ContinueButton { get; set; }

        [Outlet]
        Gotham_CustomControls.BlueButtonWithText InstallButton { get; set; }

        [Outlet]
        AppKit.NSTextField InstallMsgTextView { get; set; }

        [Outlet]
        AppKit.NSTextField InstallTitleTextView { get; set; }

        [Action("OnContinue_Click:")]
        partial void OnContinue_Click(NSObject sender);

        [Action("OnInstall_Click:")]
        partial void OnInstall_Click(NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (InstallTitleTextView != null)
            {
                InstallTitleTextView.Dispose();
                InstallTitleTextView = null;
            }

            if (InstallMsgTextView != null)
            {
                InstallMsgTextView.Dispose();
                InstallMsgTextView = null;
            }

            if (InstallButton != null)
            {
                InstallButton.Dispose();
                InstallButton = null;
            }

            if (ContinueButton != null)
            {
                ContinueButton.Dispose();
                ContinueButton = null;
            }
        }
    }
}
