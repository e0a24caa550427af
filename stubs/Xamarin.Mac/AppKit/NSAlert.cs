// Stand-in for macOS AppKit: a modal alert. There is no screen, so the alert writes its texts to standard
// error and answers with its first button.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
    public class NSAlert : NSObject
    {
        /// <summary>The value RunModal returns for the first button.</summary>
        public const int FirstButtonReturn = 1000;

        private readonly List<string> _buttons = new List<string>();

        public NSAlertStyle AlertStyle { get; set; }

        public string MessageText { get; set; }

        public string InformativeText { get; set; }

        public IReadOnlyList<string> Buttons => _buttons;

        public void AddButton(string title)
        {
            _buttons.Add(title);
        }

        public virtual nint RunModal()
        {
            Console.Error.WriteLine($"[{AlertStyle}] {MessageText}: {InformativeText} [{string.Join("] [", _buttons)}]");
            return FirstButtonReturn;
        }
    }
}
