using Foundation;

namespace Oobe.ManualPrinterSetup
{
    partial class ConnectionTempUsbViewController
    {
        [Outlet]
        AppKit.NSButton HelpButton { get; set; }

        [Outlet]
        StandardStyles.TitleText HowToConnectHeader { get; set; }

        [Outlet]
        StandardStyles.BodyText UsbConnectionDesc { get; set; }

        [Outlet]
        StandardStyles.SubtitleText USbSowDesc { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (HelpButton != null) {
                HelpButton.Dispose ();
                HelpButton = null;
            }

            if (HowToConnectHeader != null) {
                HowToConnectHeader.Dispose ();
                HowToConnectHeader = null;
            }

            if (USbSowDesc != null) {
                USbSowDesc.Dispose ();
                USbSowDesc = null;
            }

            if (UsbConnectionDesc != null) {
                UsbConnectionDesc.Dispose ();
                UsbConnectionDesc = null;
            }
        }
    }
}
