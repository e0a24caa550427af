/*
 * Three account sources; Undefined is zero, so an unset value reads as Undefined.
 */
namespace IXVEVO.AccountDashboard.Portable
{
    public enum AccountSource
    {
        Undefined,
        Flyout,
        HomeTile
    }

}
