/*
 * Four sync states; SyncEnabled is zero, the default for unset values.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    public enum SyncMode
    {
        SyncEnabled,
        SyncDisabled,
        SyncedOn,
        SyncedOff
    }
}
