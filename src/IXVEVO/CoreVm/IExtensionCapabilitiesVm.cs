/*
 * Looks up extension commands by string key and gives a title and description for each command.
 */
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.CoreVm
{
    public interface IExtensionCapabilitiesVm
    {
        string KeyName { get; set; }
        IExtensionCommand GetCommand (string cmd);
        string GetTitle(IExtensionCommand command);
        string GetDescription(IExtensionCommand command);
    }
}
