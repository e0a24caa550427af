// Stand-in for the vendor's diagnostics kit (MacPSDrBindingLib): the print queues installed on the
// computer, those of the diagnostics stand-in's store.
using System.Linq;
using Foundation;
using IXVEVO.Diagnostics;

namespace MacPSDrBindingLib
{
    public class PrintQueueManager : NSObject
    {
        /// <summary>
        /// Each read lists the queues anew: an NSArray of their names.
        /// </summary>
        public PsdrResult InstalledPrintQueues => new PsdrResult(NSArray.FromStrings(StandInPrintQueues.Names().ToArray()));
    }
}
