namespace IXVEVO.MosaicService
{
    /// <summary>
    /// A feature of a service as shown to the user, e.g. a cloud repository Smart Tasks can save to.
    /// </summary>
    public class ServiceFeature
    {
        public string FeatureName { get; set; }

        public string DisplayName { get; set; }
    }
}
