// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the alerts a printer reports, with the number it gives each change of them.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class ProductAlertTable
    {
        public ProductAlertTable()
        {
            ProductAlertsList = new List<ProductAlert>();
        }

        /// <summary>
        /// Changes whenever the printer's alerts change.
        /// </summary>
        public string StrModificationNumber { get; set; }

        public List<ProductAlert> ProductAlertsList { get; set; }
    }
}
