// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a cloud printer shown in the device carousel (no members used).
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class CarouselDeviceVm
    {
    }
}
