/*
 * Maps page and dialog identities to fixed PascalCase strings, most of which equal the page names
 * they stand for.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    public static class AppPageName
    {
        public const string DISCLAIMER_PAGE = "DisclaimerPage";
        public const string ACTION_CENTER_PAGE = "ActionCenterPage";
        /// <summary>
        /// A separate value from ACTION_CENTER_PAGE, so the two pages are told apart.
        /// </summary>
        public const string ACTION_CENTER_MD_PAGE = "ActionCenterMDPage";
        /// <summary>
        /// Casing differs between these two: this value starts with HPInstant, while the intro page
        /// uses HpInstant.
        /// </summary>
        public const string HP_INSTANT_INK_PROMOTION_PAGE = "HPInstantInkPromotionPage";
        public const string HP_INSTANT_INK_INTRO_PAGE = "HpInstantInkIntroPage";
        public const string MAIN_PAGE = "MainPage";
        public const string SUPPLY_DETAIL_PAGE = "SupplyDetailPage";
        public const string SMART_TASKS_AWARENESS = "SmartTasksAwareness";
        public const string MOBILE_FAX_AWARENESS = "MobileFaxAwareness";
        public const string PRINT_ANYWHERE_AWARENESS = "PrintAnywhereAwareness";
        /// <summary>
        /// The constant name is shortened, but both values spell out PrintOnTheGo in full.
        /// </summary>
        public const string POTG_AWARENESS = "PrintOnTheGoAwareness";
        public const string POTG_SHAREDAWARENESS = "PrintOnTheGoSharedAwareness";
        public const string OOBE_SETUP = "OobeSetup";
        /// <summary>
        /// Dialog names share this class with page names.
        /// </summary>
        public const string FW_UPDATE_NEEDED_DIALOG = "FWUpdateNeededDialog";
        public const string APP_UPDATE_NEEDED_DIALOG = "AppUpdateNeededDialog";
    }
}
