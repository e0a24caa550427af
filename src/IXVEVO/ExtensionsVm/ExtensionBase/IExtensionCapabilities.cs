/*
 * Describes one extension: its key, the resource ids for its description and display name, its
 * resource instance, its command list, and a factory that builds a command from a key, string
 * properties and a device manager.
 */
using System.Collections.Generic;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.ExtensionBase
{
    public interface IExtensionCapabilities
    {
        string KeyName { get; }
        string DescriptionResId { get; }
        string DisplayNameResId { get; }
        IList<IExtensionCommand> Commands { get; }
        IResourceInstance ResourceInstance { get; }
        IExtensionCommand CreateCommand(string commandKey, IDictionary<string, string> properties, IDeviceManager deviceManager);
    }
}
