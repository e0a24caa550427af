// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the kinds of detail an alert carries.
namespace IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices
{
    public enum AlertDetailTypeEnum
    {
        AlertDetailUserActionType
    }
}
