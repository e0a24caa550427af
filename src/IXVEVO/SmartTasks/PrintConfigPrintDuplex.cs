namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// In the order of DuplexOptions, whose values map onto these.
    /// </summary>
    public enum PrintConfigPrintDuplex
    {
        None,
        LongEdge,
        ShortEdge
    }
}
