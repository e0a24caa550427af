// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the device manager's watch over the printers printing their own pages.
using IXVEVO.Jarvis.DeviceSvcs.Services;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceManager
    {
        private IInternalPrintService _internalPrintService;

        public IInternalPrintService InternalPrintService
        {
            get { return _internalPrintService ?? (_internalPrintService = new StandInInternalPrintService(this)); }
        }
    }
}
