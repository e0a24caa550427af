namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// The sign-in to a printer that asks for its administrator's credentials before a page may change
    /// its settings.
    /// </summary>
    public class DeviceAuthenticationVm : BindableBase
    {
    }
}
