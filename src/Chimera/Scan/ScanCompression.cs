/*
 * Scan compression setting; None is the only value defined.
 */
namespace Chimera.Scan
{
    public enum ScanCompression
    {
        None
    }
}
