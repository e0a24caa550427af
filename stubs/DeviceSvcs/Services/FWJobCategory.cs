// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the kinds of jobs a printer runs.
namespace IXVEVO.Jarvis.DeviceSvcs.Services
{
    public enum FWJobCategory
    {
        Print
    }
}
