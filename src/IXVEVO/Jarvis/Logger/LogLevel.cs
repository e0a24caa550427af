namespace IXVEVO.Jarvis.Logger
{
    /// <summary>
    /// Severity of a log entry, lowest first. The code spells the levels in many ways; the
    /// spellings of one severity share its value.
    /// </summary>
    public enum LogLevel
    {
        All = 0,

        Spam = 1,
        Trace = 1,
        TRACE = 1,

        Verbose = 2,
        verbose = 2,
        VER = 2,
        small = 2,

        Debug = 3,
        DEBUG = 3,
        debug = 3,
        DBG = 3,
        Dbug6 = 3,
        Diagnostic = 3,
        DIAG = 3,
        SecureDiagnostic = 3,
        Level3 = 3,

        Info = 4,
        INFO = 4,
        info = 4,
        Information = 4,
        INFORMATION = 4,
        INFORM = 4,
        Inform = 4,
        Normal = 4,
        Default = 4,
        CONSOLE = 4,
        Level10 = 4,

        Warn = 5,
        Warning = 5,

        Error = 6,

        Always = 7
    }
}
