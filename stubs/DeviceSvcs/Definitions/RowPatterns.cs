// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one row of a manual alignment page: its patterns and the one the user picked.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class RowPatterns
    {
        public PatternIdentifier PatternId { get; set; }

        public List<PatternChoice> ChoicesList { get; set; }

        public PatternIdentifier UserSelection { get; set; }
    }
}
