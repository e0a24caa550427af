// Stand-in for macOS AppKit: a row of segments of which one is selected.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSSegmentedControl : NSControl
    {
        private readonly List<string> _labels = new List<string>();

        public NSSegmentedControl()
        {
        }

        public NSSegmentedControl(CGRect frameRect)
            : base(frameRect)
        {
        }

        public NSSegmentedControl(IntPtr handle)
            : base(handle)
        {
        }

        public nint SegmentCount
        {
            get { return _labels.Count; }
            set
            {
                while (_labels.Count < value)
                {
                    _labels.Add(string.Empty);
                }
                _labels.RemoveRange((int)value, _labels.Count - (int)value);
            }
        }

        public nint SelectedSegment { get; set; } = -1;

        public override string ScreenKind => "segments";

        public override string ScreenText => string.Join(" ", _labels.Select((label, i) => i == SelectedSegment ? $"[*{label}]" : $"[{label}]"));

        /// <summary>
        /// An index past the last segment adds empty segments up to it here, whereas AppKit raises
        /// a range exception.
        /// </summary>
        public void SetLabel(string label, nint segment)
        {
            if (segment >= SegmentCount)
            {
                SegmentCount = segment + 1;
            }
            _labels[(int)segment] = label;
        }

        public string GetLabel(nint segment)
        {
            return _labels[(int)segment];
        }

        internal int IndexOfLabel(string label)
        {
            return _labels.IndexOf(label);
        }
    }
}
