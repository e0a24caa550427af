// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the printer's alerts.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class ProductAlertTable
    {
        public List<ProductAlert> ProductAlertsList { get; set; }
    }
}
