namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// One saved app setting, with the program version that saved it.
    /// </summary>
    public class Setting
    {
        public string SettingName { get; set; }

        public string SettingVersion { get; set; }

        public string SettingValue { get; set; }
    }
}
