namespace IXVEVO.MosaicService
{
    /// <summary>
    /// The services whose features Mosaic describes.
    /// </summary>
    public enum ServiceName
    {
        Tenzing
    }
}
