/*
 * Names the graphic assets that ICommonUiHelper.GetGraphicAsset turns into streams. The values are
 * implicit, so inserting a member renumbers every member after it.
 */
namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public enum Asset
    {
        SupplyMissing,
        SupplyReplace,
        SuppliesUnknown,
        ShoppingCart,
        ShoppingCartWhite,
        InstantInk,
        Browser,
        Supplies,
        SuppliesWhite,
        ProcessingIcon,
        GreenCheckIcon,
        NotificationError,
        NotificationWarning,
        NotificationInfo,
        NotificationOffer,
        FrontPanel,
        NoFrontPanel,
        Laser,
        Recoverable,
        NonRecoverable,
        Sticker,
        Lock,
        EssentialLifestyle,
        LowEndLaserDocument,
        LowEndLaserDownArrow,
        ProductiveLanguage,
        SuperLowEndLaser,
        // Animation
        AnimationEssentialLifestyle,
        /// <summary>
        /// Each Animation member matches a static member above by name; for example,
        /// AnimationLowEndLaserDocument matches LowEndLaserDocument.
        /// </summary>
        AnimationLowEndLaserDocument,
        AnimationLowEndLaserDownArrow,
        AnimationProductiveLanguage,
        AnimationSuperLowEndLaser
    }
}
