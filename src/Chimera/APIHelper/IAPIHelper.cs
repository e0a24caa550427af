namespace Chimera.APIHelper
{
    /// <summary>
    /// Helpers for the Chimera web APIs, handed out by APIHelperInstance.
    /// </summary>
    public interface IAPIHelper
    {
    }
}
