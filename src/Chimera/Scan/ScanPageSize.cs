namespace Chimera.Scan
{
    /// <summary>
    /// The area scanned: the whole scan area, or a paper or photo size.
    /// </summary>
    public enum ScanPageSize
    {
        ScanAll,
        Letter,
        A4,
        Legal,
        Photo,
        Photo5by7
    }
}
