/*
 * Holds three fixed campaign identifier strings in lowercase snake case, for use wherever an exact
 * campaign literal is needed.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    /// <summary>
    /// NOTE: don't translate
    /// </summary>
    public static class AdCampaign
    {
        public const string GENERIC = "generic";
        public const string ACTION_CENTER = "action_center";
        public const string AUTO_REPLENISHMENT_SERVICE = "auto_replenishment_service";
    }
}
