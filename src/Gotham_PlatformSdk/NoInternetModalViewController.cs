using AppKit;

namespace Gotham_PlatformSdk
{
    /// <summary>
    /// The no-internet dialog's controller, kept by pages that show the dialog.
    /// </summary>
    public class NoInternetModalViewController : NSViewController
    {
    }
}
