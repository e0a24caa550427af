namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Opens a web address or a file with the program the system has for it.
    /// </summary>
    public interface IHPLauncher
    {
        bool Launch(string uri);
    }
}
