/*
 * Names of printer features; Ocr is the only value.
 */
namespace IXVEVO.MosaicService
{
    public enum PrinterFeatureItemFeatureName
    {
        Ocr
    }
}
