/*
 * Holds the fixed vocabulary for action-center items: string ids for the elements an item can
 * contain, the kinds of detail an alert can carry, and a four-step severity scale. All three are
 * plain constants or enums, so they hold no state and have no call order.
 */
namespace IXVEVO.ExtensionsVm.ActionCenter
{
    /// <summary>
    /// Each constant's value is exactly its own field name, so an incoming id string matches the
    /// identifier text. Because these are const, their values are compiled into every caller, and
    /// changing one means rebuilding the code that uses it.
    /// </summary>
    public static class ActionCenterElement
    {
        public const string idOK = "idOK";
        public const string idHelp = "idHelp";
        public const string idDelete = "idDelete";
        public const string idEstInkLevels = "idEstInkLevels";
        public const string idIIDisclaimers = "idIIDisclaimers";
        public const string idHPMobileApp = "idHPMobileApp";
        public const string idPrivacy = "idPrivacy";
        public const string idInformationShared = "idInformationShared";
        public const string idEntry = "idEntry";
        public const string idBuyNow = "idBuyNow";
        public const string idGetSupplies = "idGetSupplies";
        public const string idShopForSupplies = "idShopForSupplies";
        public const string idClaimReward = "idClaimReward";
        public const string idClaimMyReward = "idClaimMyReward";
        public const string idNoThankYou = "idNoThankYou";
        public const string idCancel = "idCancel";
        public const string idClose = "idClose";
        public const string idYes = "idYes";
        public const string idNo = "idNo";
        public const string idMoreInfo = "idMoreInfo";
        public const string idSendInkNow = "idSendInkNow";
        public const string idUnknown = "idUnknown";
        public const string idRecycle = "idRecycle";
        public const string idAntiCounterfeit = "idAntiCounterfeit";
        public const string idColorLok = "idColorLok";
        public const string idHPInstantInk = "idHPInstantInk";
        public const string idHPInstantInkEnroll = "idHPInstantInkEnroll";
        public const string idHPInstantInkBundle = "idHPInstantInkBundle";
        public const string idIILearnMore = "idIILearnMore";
        public const string idSafeModeMoreInfo = "idSafeModeMoreInfo";
        public const string idEstimatedInk = "idEstimatedInk";
        public const string idSureSupply = "idSureSupply";
        public const string idQuietMode = "idQuietMode";
        public const string idHPPrintScanDoctor = "idHPPrintScanDoctor";
        public const string idEWSLink = "idEWSLink";
        public const string idAlignCartridges = "idAlignCartridges";
        public const string idHPSupport = "idHPSupport";
        public const string idViewInformation = "idViewInformation";
        public const string id123HPDotCom = "id123HPDotCom";
        public const string idHPSmartDotCom = "idHPSmartDotCom";
        public const string idHPAccount = "idHPAccount";
        public const string idContactHP = "idContactHP";
    }

    /// <summary>
    /// The members take implicit values from None = 0 upward in declaration order. Inserting a
    /// member in the middle renumbers every member after it, which matters wherever these values
    /// are stored or sent as integers.
    /// </summary>
    public enum AlertDetailsEnum
    {
        None,
        UserActionList,
        ConsumableType,
        DoorCoverLocation,
        JamLocation,
        JamClearAccessLocation,
        OutputBin,
        InputBin,
        MediaType,
        MediaSize,
        LocationString,
        MarkerColorString,
        MarkerLocationString
    }

    /// <summary>
    /// The values run from eSeverityNone = 0 to eSeverityError = 3 in declaration order. Numeric
    /// comparisons rank severity only as long as this order is kept.
    /// </summary>
    public enum IORefSeverity
    {
        eSeverityNone,
        eSeverityInfo,
        eSeverityWarning,
        eSeverityError
    }
}
