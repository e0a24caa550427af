using System;

namespace Gotham_CustomControls
{
    /// <summary>
    /// The answer to an alert: the value of the button pressed.
    /// </summary>
    public class AlertResultCommandArgs : EventArgs
    {
        public AlertResultCommandArgs(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }
}
