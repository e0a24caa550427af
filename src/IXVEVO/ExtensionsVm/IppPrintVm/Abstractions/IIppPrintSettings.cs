/*
 * Declares small option contracts for the print settings UI, each pairing an identifier with a
 * LocalizedName for display. Most identifiers are strings, but border-less mode uses a bool, and
 * orientation, photo size, print quality and private pickup use enums. Media size and photo size
 * also carry a float rectangle with their dimensions.
 */
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm.Abstractions
{
    public interface IIppBorderLessMode
    {
        bool IppIdentifier { get; set; }
        string LocalizedName { get; set; }
    }

    public interface IIppColorMode
    {
        string IppIdentifier { get; set; }
        string LocalizedName { get; set; }
    }

    public interface IIppDuplexPrinting
    {
        string IppIdentifier { get; set; }
        string LocalizedName { get; set; }
    }

    public interface IIppFitPage
    {
        string IppIdentifier { get; set; }
        string LocalizedName { get; set; }
    }

    public interface IIppMediaSize
    {
        string IppIdentifier { get; set; }
        string LocalizedName { get; set; }
        RectSizeF MediaSize { get; set; }
    }

    public interface IIppMediaSource
    {
        string IppIdentifier { get; set; }
        string LocalizedName { get; set; }
    }

    public interface IIppMediaType
    {
        string IppIdentifier { get; set; }
        string LocalizedName { get; set; }
    }

    public interface IIppOrientation
    {
        OrientationSupported IppIdentifier { get; set; }
        string LocalizedName { get; set; }
    }

    public interface IIppPhotoSize
    {
        PrintServicePhotoSize IppIdentifier { get; set; }
        string LocalizedName { get; set; }
        RectSizeF PhotoSize { get; set; }
    }

    /// <summary>
    /// Unlike its siblings, this identifier is named PrintQualityEnum rather than IppIdentifier.
    /// Code that handles these options by property name must treat it as a special case.
    /// </summary>
    public interface IIppPrintQuality
    {
        PrintQualitySupported PrintQualityEnum { get; set; }
        string LocalizedName { get; set; }
    }

    public interface IIppPrivatePickupMode
    {
        PrivatePickupMode IppIdentifier { get; set; }
        string LocalizedName { get; set; }
    }

    public interface IIppRangePrinting
    {
        string IppIdentifier { get; set; }
        string LocalizedName { get; set; }
    }
}
