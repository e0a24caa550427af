// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): which input tray an alert is about (NonEditORDefault: none given).
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum AlertDetailsInputBinEnum
    {
        NonEditORDefault,
        PhotoTray
    }
}
