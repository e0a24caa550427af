namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// The names of the settings the program keeps.
    /// </summary>
    public static class SettingKeys
    {
        public const string GrandfatheredInLegacyUser = "GrandfatheredInLegacyUser";
    }
}
