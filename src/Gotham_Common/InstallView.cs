using AppKit;
using Foundation;

namespace Gotham_Common
{
    /// <summary>
    /// The root view of the install prompt (InstallViewController); its controls are the
    /// controller's outlets.
    /// </summary>
    [Register("InstallView")]
    public class InstallView : NSView
    {
    }
}
