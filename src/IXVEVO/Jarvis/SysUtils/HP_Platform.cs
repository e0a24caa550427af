namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// The platform the program runs on; the code spells some of them in several ways, which share
    /// a value.
    /// </summary>
    public enum HP_Platform
    {
        None,
        OSX,
        MAC = OSX,
        Mac = OSX,
        WINDOWS,
        NETCORE,
        IOS,
        ANDROID,
        Android = ANDROID
    }
}
