// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the stages of the printer's own setup.
namespace IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices
{
    public enum OobeNameEnum
    {
        None,
        InsertInk,
        LoadTray
    }
}
