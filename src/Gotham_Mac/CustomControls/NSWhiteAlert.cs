using AppKit;

namespace Gotham_Mac.CustomControls
{
    /// <summary>
    /// An alert on a white background.
    /// </summary>
    public class NSWhiteAlert : NSAlert
    {
    }
}
