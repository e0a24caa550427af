namespace IXVEVO.ExtensionsVm.OobeSetup.Abstractions
{
    /// <summary>
    /// A code the printer's setup reports (no members used).
    /// </summary>
    public class VsaCodeInfo
    {
    }
}
