using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.HpConnected
{
    /// <summary>
    /// The Instant Ink introduction page; the state machine names it in its log.
    /// </summary>
    public class HpInstantInkIntroPageVm : BindableBase
    {
    }
}
