// Stand-in for the vendor's sign-in service (IXVEVO.Jarvis.Auth): the logon service the program uses now;
// Set is raised when it changes.
using System;

namespace IXVEVO.Jarvis.Auth
{
    public static class LogonServiceActive
    {
        private static ILogonService _instance;

        public static event EventHandler Set;

        public static ILogonService Instance
        {
            get { return _instance; }
            set
            {
                _instance = value;
                Set?.Invoke(null, EventArgs.Empty);
            }
        }
    }
}
