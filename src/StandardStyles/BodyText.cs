using System;
using AppKit;
using Foundation;

namespace StandardStyles
{
    /// <summary>
    /// A label in the program's body text style.
    /// </summary>
    [Register("BodyText")]
    public class BodyText : NSTextField
    {
        public BodyText()
        {
            Editable = false;
            Bordered = false;
            DrawsBackground = false;
        }

        public BodyText(IntPtr handle) : base(handle)
        {
            Editable = false;
        }
    }
}
