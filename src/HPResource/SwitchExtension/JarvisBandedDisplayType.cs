namespace HPResource.SwitchExtension
{
    /// <summary>
    /// Which of the pages that share a view a page shows.
    /// </summary>
    public enum JarvisBandedDisplayType
    {
        JarvisCloudQueue,
        JarvisPrivatePickup
    }
}
