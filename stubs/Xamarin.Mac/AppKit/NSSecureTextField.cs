// Stand-in for macOS AppKit: a password field; the stand-in screen shows its text as dots.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSSecureTextField : NSTextField
    {
        public NSSecureTextField()
        {
        }

        public NSSecureTextField(CGRect frameRect)
            : base(frameRect)
        {
        }

        public override string ScreenKind => "password";

        public override string ScreenText => new string('*', StringValue.Length);
    }
}
