using System;
using AppKit;
using Foundation;

namespace StandardStyles
{
    /// <summary>
    /// A label in the program's subtitle text style.
    /// </summary>
    [Register("SubtitleText")]
    public class SubtitleText : NSTextField
    {
        public SubtitleText()
        {
            Editable = false;
            Bordered = false;
            DrawsBackground = false;
        }

        public SubtitleText(IntPtr handle) : base(handle)
        {
            Editable = false;
        }
    }
}
