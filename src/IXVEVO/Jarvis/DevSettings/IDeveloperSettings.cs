namespace IXVEVO.Jarvis.DevSettings
{
    /// <summary>
    /// Switches for developers and testers; all off in a shipped program.
    /// </summary>
    public interface IDeveloperSettings
    {
        bool IsOfficeModeOn { get; }

        bool IsAwcByBleOnlyMode { get; }

        bool IsTestMode { get; }

        bool IsSkipOwsCompleted { get; }

        bool IsCustomFeatureEnabled(string featureName);
    }
}
