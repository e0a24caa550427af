/*
 * A mutable data object that carries a command's launch origin and action.
 */
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.ExtensionBase
{
    public class ExtensionCommandEventArgs : IExtensionCommandEventArgs
    {
        public string LaunchFrom { get; set; }
        public string Action { get; set; }
    }
}
