/*
 * Lists fixed product-category strings in PascalCase, with Unknown as the fallback name.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    /// <summary>
    /// NOTE: don't translate
    /// </summary>
    public static class AdProduct
    {
        /// <summary>
        /// Capitalized, unlike AppConstant.UNKNOWN, which is lowercase.
        /// </summary>
        public const string UNKNOWN = "Unknown";
        public const string SUPPLIES = "Supplies";
        public const string INSTANT_INK = "InstantInk";
        public const string VIRTUAL_ALERT = "VirtualAlert";
        public const string MNS = "Mns"; // MySmartPrintSupplies
    }
}
