using System.IO;
using System.Runtime.CompilerServices;

namespace IXVEVO.ExtensionsVm
{
    /// <summary>
    /// Where the caller is, for the log: its module (the file it is written in) and its method.
    /// </summary>
    public static class ExtensionInfo
    {
        public static string ModuleName([CallerFilePath] string file = "")
        {
            return Path.GetFileNameWithoutExtension(file);
        }

        public static string CurrentMethod([CallerMemberName] string method = "")
        {
            return method;
        }
    }
}
