using System;

namespace Gotham_Common
{
    /// <summary>
    /// An answer of yes or no, such as OK or Cancel.
    /// </summary>
    public class BoolCommandArgs : EventArgs
    {
        public BoolCommandArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }
}
