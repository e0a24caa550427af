/*
 * An IAPIHelper implementation that declares no members of its own.
 */
namespace Chimera.APIHelper
{
    public class APIHelperImpl : IAPIHelper
    {
    }
}
