// Stand-in for macOS AppKit: a modal alert. On the stand-in screen it writes its texts and buttons and
// takes the next input line as the button pressed (its title or number; the first button on an empty
// line); the end of input quits the program and dismisses the alert with its last button. With no screen
// running it writes to standard error and answers with its first button. An alert with a text field as its
// accessory view takes the line as the field's text instead and presses its first button, or its last on an
// empty line.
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

        public NSImage Icon { get; set; }

        public NSView AccessoryView { get; set; }

        public IReadOnlyList<string> Buttons => _buttons;

        public void AddButton(string title)
        {
            _buttons.Add(title);
        }

        public virtual nint RunModal()
        {
            if (!StandInScreen.IsRunning)
            {
                Console.Error.WriteLine($"[{AlertStyle}] {MessageText}: {InformativeText} [{string.Join("] [", _buttons)}]");
                return FirstButtonReturn;
            }
            Console.Out.WriteLine($"alert [{AlertStyle}] {MessageText}");
            if (!string.IsNullOrEmpty(InformativeText))
            {
                Console.Out.WriteLine("  " + InformativeText.Replace("\n", "\n  "));
            }
            Console.Out.WriteLine($"  buttons: [{string.Join("] [", _buttons)}]");
            if (AccessoryView is NSTextField field)
            {
                Console.Out.WriteLine("  type the " + (field.PlaceholderString ?? "text") + " (an empty line for " + _buttons[_buttons.Count - 1] + ")");
                Console.Out.Flush();
                field.StringValue = StandInScreen.ReadLine()?.Trim() ?? string.Empty;
                return FirstButtonReturn + (field.StringValue.Length > 0 ? 0 : _buttons.Count - 1);
            }
            Console.Out.Flush();
            while (true)
            {
                var answer = StandInScreen.ReadLine()?.Trim();
                if (answer == null)
                {
                    // The end of input quits: the alert is dismissed with its last button.
                    NSApplication.SharedApplication.Terminate(this);
                    return FirstButtonReturn + Math.Max(_buttons.Count - 1, 0);
                }
                if (answer.Length == 0)
                {
                    return FirstButtonReturn;
                }
                var index = _buttons.FindIndex(b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase));
                if (index < 0 && int.TryParse(answer, out var number) && number >= 1 && number <= _buttons.Count)
                {
                    index = number - 1;
                }
                if (index >= 0)
                {
                    Console.Out.WriteLine("  pressed " + _buttons[index]);
                    return FirstButtonReturn + index;
                }
                Console.Out.WriteLine($"? the alert has no button {answer}");
            }
        }
    }
}
