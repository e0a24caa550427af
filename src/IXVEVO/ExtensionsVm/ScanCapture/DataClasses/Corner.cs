/*
 * Holds the integer x and y coordinates of one corner point.
 */
namespace IXVEVO.ExtensionsVm.ScanCapture.DataClasses
{
    public class Corner
    {
        public int x { get; set; }

        public int y { get; set; }
    }
}
