/*
 * Holds fixed application identity strings, an unknown fallback and two grouping names.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    public static class AppConstant
    {
        public const string APP_ORG_NAME = "cscr";
        public const string APP_CODE_NAME = "gotham";
        public const string APP_NAME_PREFIX = "AioRemote";
        /// <summary>
        /// Differs in case from AdProduct.UNKNOWN, so the two cannot be swapped.
        /// </summary>
        public const string UNKNOWN = "unknown"; // must be lower case
        public const string GROUP_FUNCTIONS = "GroupFunctions";
        public const string MENU = "Menu";
    }
}
