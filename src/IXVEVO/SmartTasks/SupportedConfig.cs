/*
 * Holds the list of supported repository capabilities for the configuration.
 */
using System.Collections.Generic;

namespace IXVEVO.SmartTasks
{
    public class SupportedConfig
    {
        public List<SupportedRepositoryCapability> Repositories { get; set; }
    }
}
