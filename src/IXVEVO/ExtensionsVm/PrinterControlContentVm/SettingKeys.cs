namespace IXVEVO.ExtensionsVm.PrinterControlContentVm
{
    /// <summary>
    /// The names of the program's settings, spelled as they are saved.
    /// </summary>
    public enum SettingKeys
    {
        GrandfatheredInLegacyUser
    }
}
