namespace HpConnected.Portable
{
    /// <summary>
    /// Undefined is 0 and is the default. The others follow in declared order.
    /// </summary>
    public enum MNSSource
    {
        Undefined,

        HomeTile,           // Notification from home tile
        SupplyLevels,       // Notification from supply levels page
        PrinterStatus,      // Notification from printer status page
        SupplyDetails,      // Notification from specific supply details page
        MnsFallback,        // Notification from MNSFallback page
        Toast               // Notification from toast

    }
}
