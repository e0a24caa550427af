// Stand-in for the vendor's diagnostics kit (MacPSDrBindingLib): what a call of the kit returns; its
// Object holds the answer.
using Foundation;

namespace MacPSDrBindingLib
{
    public class PsdrResult : NSObject
    {
        public PsdrResult(NSObject obj)
        {
            Object = obj;
        }

        public NSObject Object { get; }
    }
}
