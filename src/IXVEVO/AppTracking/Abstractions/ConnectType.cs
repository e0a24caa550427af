/*
 * Four connection kinds; unknown is zero, the default value.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    public enum ConnectType
    {
        unknown,
        usb,
        network,
        bluetooth
    }
}
