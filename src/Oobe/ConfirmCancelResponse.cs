namespace Oobe
{
    /// <summary>
    /// The user's answer to the wizard's cancel confirmation.
    /// </summary>
    public enum ConfirmCancelResponse
    {
        Ok,
        Install,
        Cancel,
        Dismiss
    }
}
