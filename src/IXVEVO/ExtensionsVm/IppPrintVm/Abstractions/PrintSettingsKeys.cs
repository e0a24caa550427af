/*
 * Defines integer and float width-height pairs with explicit conversions between them, plus a text
 * form that is empty for a 0x0 size. Also holds the string keys under which print settings,
 * capabilities, the chosen photo, the job type and a document path are stored.
 */
namespace IXVEVO.ExtensionsVm.IppPrintVm.Abstractions
{
    public class RectSize
    {
        public uint Width { get; set; }
        public uint Height { get; set; }
        public RectSize(uint width, uint height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Width and Height are uint, so &lt;= 0 means == 0, and a size is empty only when both are
        /// zero; 0x5 is not empty. A null argument throws when Width is read.
        /// </summary>
        public static bool IsEmpty(RectSize r)
        {
            if (r.Width <= 0 && r.Height <= 0 )
                return true;
            return false;
        }

        /// <summary>
        /// The float-to-uint cast drops the fraction, so 3.9x2.1 becomes 3x2. Negative or NaN
        /// values give an unspecified result.
        /// </summary>
        public static explicit operator RectSize(RectSizeF v)
        {
            return new RectSize((uint)v.Width, (uint)v.Height);
        }

        /// <summary>
        /// Returns an empty string for 0x0; otherwise it returns the size with a space on each
        /// side, so 4 by 6 gives " 4x6 " and 0 by 5 gives " 0x5 ".
        /// </summary>
        public override string ToString()
        {
            var description = string.Empty;
            if (Width > 0 || Height > 0)
            {
               description = $" {Width}x{Height} ";
            }
            return description;
        }
    }
    public class RectSizeF
    {
        public float Width { get; set; }
        public float Height { get; set; }
        public RectSizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }
        /// <summary>
        /// Every uint fits in a float, though values above 2^24 may lose precision.
        /// </summary>
        public static explicit operator RectSizeF(RectSize v)
        {
            return new RectSizeF((float)v.Width, (float)v.Height);
        }

        /// <summary>
        /// Float formatting follows the current culture, so 8.5 may print with a comma decimal
        /// separator in some locales.
        /// </summary>
        public override string ToString()
        {
            var description = string.Empty;
            if (Width > 0 || Height > 0)
            {
                description = $" {Width}x{Height} ";
            }
            return description;
        }
    }
    /// <summary>
    /// The constant names differ from their values; for example, PrintJobTypeKey holds
    /// PrintingJobType.
    /// </summary>
    public class PrintSettingsKeys
    {
        public const string PrintSettingsPhotoKey = "PrintSettingsPhoto";

        public const string PrintSettingsPdfKey = "PrintSettingsPdf";

        public const string PrinterCapabilitesKey = "PrinterCapabilities";

        public const string ChosenPhoto = "ChosenPhoto";

        public const string PrintJobTypeKey = "PrintingJobType";

        public const string DocumentPath = "DocumentPath";
    }
}
