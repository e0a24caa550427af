namespace Oobe
{
    /// <summary>
    /// The buttons of the USB page's no-cable help.
    /// </summary>
    public enum NoUsbResultValue
    {
        ClickedDone,
        ClickedMoreHelp
    }
}
