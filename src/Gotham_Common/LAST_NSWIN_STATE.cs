namespace Gotham_Common
{
    /// <summary>
    /// The main window's last state change; None until it changes.
    /// </summary>
    public enum LAST_NSWIN_STATE
    {
        None,
        Did_Miniaturize
    }
}
