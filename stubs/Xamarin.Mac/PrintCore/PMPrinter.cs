// Stand-in for macOS PrintCore: a print queue of the Mac's print system, by its name, device address
// and model.
using Foundation;

namespace PrintCore
{
    public class PMPrinter : NSObject
    {
        public string Name { get; set; }

        public NSUrl DeviceUrl { get; set; }

        public string MakeAndModel { get; set; }
    }
}
