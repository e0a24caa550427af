namespace IXVEVO.ExtensionsVm.OobeSetup.Abstractions
{
    /// <summary>
    /// A code the printer's setup reports (no members used yet).
    /// </summary>
    public class VsaCodeInfo
    {
    }
}
