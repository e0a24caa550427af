using System.Collections.Generic;

namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// A cloud repository Smart Tasks can save to, and whether the user has let it.
    /// </summary>
    public class SupportedRepositoryCapability
    {
        public string Type { get; set; }

        public bool IsAuthorized { get; set; }

        public bool SubFoldersSupported { get; set; }

        public List<string> SupportedInputFileTypes { get; set; }
    }
}
