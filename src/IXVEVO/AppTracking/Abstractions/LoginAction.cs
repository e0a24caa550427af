/*
 * Two login actions; Login is zero and so the default value.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    public enum LoginAction
    {
        Login,
        Logout
    }
}
