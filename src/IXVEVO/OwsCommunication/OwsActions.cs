using System.Collections.Generic;

namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// What one request for the next actions gives: the actions to run now and how many the session
    /// still holds after them; none remaining ends the session.
    /// </summary>
    public class OwsActions
    {
        public List<OwsAction> actions { get; set; } = new List<OwsAction>();

        public int remaining { get; set; }
    }
}
