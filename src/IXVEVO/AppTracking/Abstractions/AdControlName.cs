/*
 * Gathers fixed control-name strings for buttons, tiles and links as string constants. Each value
 * is PascalCase and mostly mirrors its constant name, so a value can be matched exactly without
 * any translation or formatting step.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    /// <summary>
    /// NOTE: don't translate
    /// </summary>
    public static class AdControlName
    {
        /// <summary>
        /// The value ends in a digit that the constant name lacks, so match on the value and not on
        /// a name derived from the constant.
        /// </summary>
        public const string ONLINE_PRODUCT_SUPPORT = "OnlineProductSupport4";
        public const string SUPPLY_DETAIL_BUTTON = "SupplyDetailButton";
        public const string ORDER_SUPPLIES_BUTTON = "OrderSuppliesButton";
        public const string VIRTUAL_ALERT_BUTTON = "VirtualAlertButton";
        public const string MANAGE_SUPPLIES_BUTTON = "ManageSuppliesButton";
        public const string INSTANT_INK_BUTTON = "InstantInkButton";
        /// <summary>
        /// Distinct from HP_INSTANT_INK_TILE below; the two values differ only by the Hp prefix.
        /// </summary>
        public const string INSTANT_INK_TILE = "InstantInkTile";
        public const string INSTANT_INK_SEE_PROMO_CODE = "InstantInkSeePromoCode";
        public const string INSTANT_INK_LEARN_MORE = "InstantInkLearnMore";
        public const string INSTANT_INK_WEBSITE = "InstantInkWebsite";
        public const string HP_MNS_TILE = "HpMnsTile";
        public const string MNS_GET_SUPPLIES_TILE = "MnsGetSuppliesTile";
        public const string HP_INSTANT_INK_TILE = "HpInstantInkTile";
    }
}
