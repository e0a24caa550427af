using System;

namespace Oobe
{
    /// <summary>
    /// The answer the wizard hands its page when the cancel confirmation closes.
    /// </summary>
    public class ConfirmCancelArgs : EventArgs
    {
        public ConfirmCancelArgs(ConfirmCancelResponse value)
        {
            Value = value;
        }

        public ConfirmCancelResponse Value { get; }
    }
}
