// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a paper size (no members used).
namespace IXVEVO.Jarvis.DeviceSvcs.Ipp
{
    public class PrintMediaSize
    {
    }
}
