namespace Gotham_CustomControls
{
    /// <summary>
    /// Kinds of alert, ranging from information to error.
    /// </summary>
    public enum AlertStyle
    {
        Information,
        Informational,
        Question,
        Warning,
        Error
    }
}
