/*
 * Manual is zero, so an unset login method reads as Manual.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    public enum LoginMethod
    {
        Manual,
        Auto
    }
}
