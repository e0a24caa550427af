// Stand-in for macOS ImageCaptureCore: the unit of a functional unit's sizes and scan area.
namespace ImageCaptureCore
{
    public enum ICScannerMeasurementUnit : ulong
    {
        Inches = 0
    }
}
