/*
 * Enumerates security sources; Undefined is first, so it is the zero default.
 */
namespace IXVEVO.SmartSecurity.Portable
{
    public enum SecuritySource
    {
        Undefined,
        Flyout,
        HomeTile
    }
}
