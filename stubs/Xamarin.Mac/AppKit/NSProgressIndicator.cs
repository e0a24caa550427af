// Stand-in for macOS AppKit: a progress bar or spinner; the stand-in screen shows it while it runs.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSProgressIndicator : NSView
    {
        public NSProgressIndicator()
        {
        }

        public NSProgressIndicator(CGRect frameRect)
            : base(frameRect)
        {
        }

        public NSProgressIndicator(IntPtr handle)
            : base(handle)
        {
        }

        public bool Indeterminate { get; set; } = true;

        public double DoubleValue { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; } = 100;

        public bool IsRunning { get; private set; }

        public override string ScreenKind => "progress";

        public override string ScreenText => Indeterminate ? (IsRunning ? "running" : "stopped") : $"{DoubleValue}/{MaxValue}";

        /// <summary>
        /// Here this only sets IsRunning, which the screen text shows, whereas AppKit starts the
        /// indicator animating.
        /// </summary>
        public void StartAnimation(NSObject sender)
        {
            IsRunning = true;
        }

        public void StopAnimation(NSObject sender)
        {
            IsRunning = false;
        }
    }
}
