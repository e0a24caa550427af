using System.Collections.Generic;

namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// A run of a Smart Task in the cloud: the task, the pages sent for it and, once it ends, what it
    /// delivered (an e-mail to each recipient, a file saved to each repository).
    /// </summary>
    public class SmartTaskJob
    {
        public string Id { get; set; }

        /// <summary>
        /// A StateCode member's name.
        /// </summary>
        public string State { get; set; }

        public SmartTask SmartTask { get; set; }

        /// <summary>
        /// Whether the pages were printed on the user's printer before the job.
        /// </summary>
        public bool Printed { get; set; }

        public List<string> Pages { get; set; } = new List<string>();

        public List<string> Delivered { get; set; } = new List<string>();
    }
}
