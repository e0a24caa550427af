using System;
using AppKit;
using Foundation;

namespace StandardStyles
{
    /// <summary>
    /// A label in the program's title text style.
    /// </summary>
    [Register("TitleText")]
    public class TitleText : NSTextField
    {
        public TitleText()
        {
            Editable = false;
            Bordered = false;
            DrawsBackground = false;
        }

        public TitleText(IntPtr handle) : base(handle)
        {
            Editable = false;
        }
    }
}
