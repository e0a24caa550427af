using System.Collections.Generic;
using Foundation;
using IXVEVO.Diagnostics;
using MacPSDrBindingLib;
using Xunit;

namespace Gotham_Mac.Tests.NativeLibraries
{
    /// <summary>
    /// The print queues the diagnostics kit lists, installed and deleted as the diagnostics
    /// stand-in does it (nothing in the build installs one yet).
    /// </summary>
    public class PrintQueueTests
    {
        [Fact]
        public void InstalledQueuesListAPrinterAfterItsInstallAndNotAfterItsDeletion()
        {
            const string printer = "Stand-in Printer 4100 series";
            const string fax = printer + " Fax";

            StandInPrintQueues.Add(printer);
            StandInPrintQueues.Add(fax);
            Assert.Contains(printer, InstalledQueues());
            Assert.Contains(fax, InstalledQueues());

            Assert.True(StandInPrintQueues.Delete(printer));
            Assert.DoesNotContain(printer, InstalledQueues());
            Assert.Contains(fax, InstalledQueues());
            Assert.False(StandInPrintQueues.Delete(printer));
        }

        // Read as the setup wizard's USB-instance removal reads them.
        private static List<string> InstalledQueues()
        {
            var queues = (NSArray)new PrintQueueManager().InstalledPrintQueues.Object;
            var names = new List<string>();
            for (nuint i = 0; i < queues.Count; i++)
            {
                names.Add(NSString.FromHandle(queues.ValueAt(i)));
            }
            return names;
        }
    }
}
