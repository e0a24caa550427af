namespace Settings
{
    /// <summary>
    /// The values of an alert's buttons, as the settings pages add them.
    /// </summary>
    public enum AlertResult
    {
        Save = 1,
        Cancel = 2,
        Ok = 3
    }
}
