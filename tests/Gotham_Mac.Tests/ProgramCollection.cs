using Gotham_Mac.Tests.Start;
using Xunit;

namespace Gotham_Mac.Tests
{
    /// <summary>
    /// Tests of the started program: it is started once from MainClass; its tests run one at a
    /// time, since some change the files in the program's folder.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<StartedProgram>
    {
    }

    public class StartedProgram
    {
        public StartedProgram()
        {
            ProgramStartTests.StartAndEnd();
        }
    }
}
