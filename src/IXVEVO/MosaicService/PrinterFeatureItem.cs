namespace IXVEVO.MosaicService
{
    public class PrinterFeatureItem
    {
        /// <summary>
        /// A PrinterFeatureItemFeatureName member's name.
        /// </summary>
        public string FeatureName { get; set; }
    }
}
