using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Gotham_Mac.Tests
{
    /// <summary>
    /// Gives the test run a data folder of its own (the program's storage, log and crash files).
    /// </summary>
    internal static class TestEnvironment
    {
        public static string DataHome { get; private set; }

        [ModuleInitializer]
        internal static void Init()
        {
            DataHome = Path.Combine(Path.GetTempPath(), "Gotham_Mac.Tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        }
    }
}
