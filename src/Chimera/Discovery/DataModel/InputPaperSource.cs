namespace Chimera.Discovery.DataModel
{
    /// <summary>
    /// Where the scanner takes the paper from; the values are the source choices' places in the scan
    /// settings.
    /// </summary>
    public enum InputPaperSource
    {
        AutoDocumentFeeder = 0,
        Flatbed = 1
    }
}
