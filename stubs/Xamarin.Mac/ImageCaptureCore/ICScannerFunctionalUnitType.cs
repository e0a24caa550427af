// Stand-in for macOS ImageCaptureCore: the kinds of a scanner's functional units.
namespace ImageCaptureCore
{
    public enum ICScannerFunctionalUnitType : ulong
    {
        Flatbed = 0,
        PositiveTransparency = 1,
        NegativeTransparency = 2,
        DocumentFeeder = 3
    }
}
