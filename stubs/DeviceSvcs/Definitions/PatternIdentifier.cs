// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the name of one pattern on a manual alignment page.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class PatternIdentifier
    {
        public string EnglishString { get; set; }
    }
}
