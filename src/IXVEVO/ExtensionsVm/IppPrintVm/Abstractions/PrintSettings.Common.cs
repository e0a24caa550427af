using IXVEVO.Jarvis.Logger;
using firstLog = IXVEVO.Jarvis.Logger.ILogHelper;

namespace IXVEVO.ExtensionsVm.IppPrintVm.Abstractions
{
    // Function return values indicating the state of the system when it was called
    public enum PrintEnabledUi
    {
        // Print was not shown (because the device was not a print device)
        PrintNotShown,
        // Print was shown and was enabled (can be pressed)
        PrintShownEnabled,
        // Print was shown and was disabled (can not be pressed)
        PrintShownDisabled
    }

    /// <summary>
    /// Stored in a byte with values 0 to 7. psFullPage (0) is what an unset field holds.
    /// </summary>
    public enum PrintServicePhotoSize : byte
    {
        psFullPage = 0,
        ps3x5 = 1,      // 89.0mm x 127.0mm (3.5in x 5in)
        ps4x6 = 2,      // 102.0mm x 152.0mm (4in x 6in)
        ps5x7 = 3,      // 127.0mm x 178.0mm (5in x 7in)
        ps8x10 = 4,      // 203.0mm x 254.0mm (8in x 10in)
        ps9x13 = 5,      // 220.0mm x 330.0mm (8.66in x 13in)
        ps10x15 = 6,      // 254.0mm x 381.0mm (10in x 15in)
        ps13x18 = 7       // 330.0mm x 457.0mm (13in, 18in)
    }
    /// <summary>
    /// psShrink is 0 and so is the default for an unset field.
    /// </summary>
    public enum PrintServiceScaling : byte
    {
        psShrink = 0,
        psCrop = 1
    }
    /// <summary>
    /// Stored in a byte. rtAllPages (0) is the default for an unset field.
    /// </summary>
    public enum PrintServiceRangeType : byte
    {
        rtAllPages = 0,
        rtCurrentPage = 1,
        rtPageRange = 2
    }

    /// <summary>
    /// Default (0) is what an unset field holds. It is a separate member from NotAvailable (1).
    /// </summary>
    public enum PrintColorMode
    {
        Default = 0,
        NotAvailable = 1,
        PrinterCustom = 2,
        Color = 3,
        Grayscale = 4,
        Monochrome = 5
    }
}
