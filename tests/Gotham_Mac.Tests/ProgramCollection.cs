using System;
using System.Threading.Tasks;
using Gotham_Mac.Tests.Start;
using StandInServices;
using Xunit;

namespace Gotham_Mac.Tests
{
    /// <summary>
    /// Tests of the started program: the stand-in server starts in-process, then the program is started
    /// once from MainClass; its tests run one at a time, since some change the files in the program's
    /// folder.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<StartedProgram>
    {
    }

    public class StartedProgram
    {
        public StartedProgram()
        {
            Server = new StandInServer();
            Server.Start();
            ProgramStartTests.StartAndEnd();
            Agreements.AgreementsTests.AcceptFirstLaunch();
        }

        public static StandInServer Server { get; private set; }

        /// <summary>
        /// Runs the action with the stand-in server stopped (the program is offline), then starts it
        /// again.
        /// </summary>
        public static async Task Offline(Func<Task> action)
        {
            Server.Dispose();
            try
            {
                await action();
            }
            finally
            {
                Server = new StandInServer();
                Server.Start();
            }
        }
    }
}
