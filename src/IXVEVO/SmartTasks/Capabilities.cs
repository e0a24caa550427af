namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// What the Smart Tasks service supports for the user.
    /// </summary>
    public class Capabilities
    {
        public SupportedConfig SupportedConfig { get; set; }
    }
}
