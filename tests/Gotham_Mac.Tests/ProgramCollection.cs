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
    }
}
