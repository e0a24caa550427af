namespace Chimera.Scan
{
    /// <summary>
    /// Where a scan stands; None is the default.
    /// </summary>
    public enum ScanStatus
    {
        None,
        Starting,
        Preparing,
        Scanning,
        Saving,
        Finalizing,
        ScanSuccessful,
        InProgress,
        DeviceOffline,
        NoDefaultDestination,
        ServerBusy,
        AdfCoverOpen,
        AdfJammed,
        AdfNeedsPickup,
        ProcessingImage,
        ScanContentInvalid
    }
}
