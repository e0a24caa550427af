// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one pattern of a row that the user may pick.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class PatternChoice
    {
        public PatternIdentifier Identifier { get; set; }
    }
}
