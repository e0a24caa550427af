/*
 * Relations a link can have: to the current item or to the next one.
 */
namespace IXVEVO.OMP
{
    public enum VaultLinkRel
    {
        Self,
        Next
    }
}
