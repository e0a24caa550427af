/*
 * Collects everything an alert needs before it is shown. The constructor fixes the style, title,
 * text and optional icon. Buttons are then added one by one through AddButton and kept in the
 * order they were added. Button values are not checked for uniqueness, so two buttons may report
 * the same value as the answer.
 */
using System;
using System.Collections.Generic;
using AppKit;

namespace Gotham_CustomControls
{
    /// <summary>
    /// What an alert shows: its style, title, text, icon and buttons. Each button gives its value as
    /// the answer and may run a callback when pressed.
    /// </summary>
    public class AlertArguments
    {
        public AlertArguments(AlertStyle style, string title, string text, NSImage icon = null)
        {
            Style = style;
            Title = title;
            Text = text;
            Icon = icon;
        }

        public AlertStyle Style { get; }

        public string Title { get; }

        public string Text { get; }

        public NSImage Icon { get; }

        public List<AlertButton> Buttons { get; } = new List<AlertButton>();

        /// <summary>
        /// Each call appends a new button, even one that repeats an existing title or value.
        /// Styling and localisation are on by default; the callback, default response and cancel
        /// response are off unless passed.
        /// </summary>
        public void AddButton(AlertButtonStyle style, string title, int value, bool shouldStyle = true, bool shouldLocalize = true,
            Action<AlertResultCommandArgs> callback = null, bool isDefaultResponse = false, bool isCancelResponse = false)
        {
            Buttons.Add(new AlertButton
            {
                Style = style,
                Title = title,
                Value = value,
                ShouldStyle = shouldStyle,
                ShouldLocalize = shouldLocalize,
                Callback = callback,
                IsDefaultResponse = isDefaultResponse,
                IsCancelResponse = isCancelResponse
            });
        }

        /// <summary>
        /// A mutable holder for one button; AddButton sets every one of its properties.
        /// </summary>
        public class AlertButton
        {
            public AlertButtonStyle Style { get; set; }

            public string Title { get; set; }

            public int Value { get; set; }

            public bool ShouldStyle { get; set; }

            public bool ShouldLocalize { get; set; }

            public Action<AlertResultCommandArgs> Callback { get; set; }

            public bool IsDefaultResponse { get; set; }

            public bool IsCancelResponse { get; set; }
        }
    }
}
