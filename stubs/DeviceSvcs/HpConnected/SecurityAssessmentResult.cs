// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the result of a printer security assessment (no members used).
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class SecurityAssessmentResult
    {
    }
}
