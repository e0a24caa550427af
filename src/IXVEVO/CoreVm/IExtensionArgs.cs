/*
 * Carries the arguments handed to an extension, mostly as untyped objects; only WorkingObject has
 * a setter.
 */
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.CoreVm
{
    public interface IExtensionArgs
    {
        object DeviceManager { get; }
        object ExtensionCommand { get; }
        IShellTitleBar ShellTitleBar { get; }
        object OptionalObject { get; }
        object OptionalObject2 { get; }
        object WorkingObject { get; set; }
    }
}
