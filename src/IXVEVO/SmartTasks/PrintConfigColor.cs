namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// In the order of ColorOptions, whose values map onto these.
    /// </summary>
    public enum PrintConfigColor
    {
        Color,
        Mono
    }
}
