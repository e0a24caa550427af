using System;
using System.Collections.Generic;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.ExtensionBase;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;

namespace Gotham_Mac
{
    /// <summary>
    /// The program's home extension: its commands, one for each home tile, come from
    /// ApplicationCapabilities.xml. A command's properties name its page (PageId), its text
    /// (DisplayNameResId, DescriptionResId) and its analytics label.
    /// </summary>
    public class HomeExtensionCapabilities : ExtensionCapabilitiesBase
    {
        public HomeExtensionCapabilities(ILogHelper logger) : base("Home", ResourceModuleId.Default, logger)
        {
        }

        public override IExtensionCommand CreateCommand(string commandKey, IDictionary<string, string> properties, IDeviceManager deviceManager)
        {
            var command = new GenericCommand(commandKey, properties);
            string value;
            if (properties.TryGetValue("PageId", out value))
            {
                command.CommandPageType = (PageId)Enum.Parse(typeof(PageId), value);
            }
            if (properties.TryGetValue("DisplayNameResId", out value))
            {
                command.DisplayNameResId = value;
            }
            if (properties.TryGetValue("DescriptionResId", out value))
            {
                command.DescriptionResId = value;
            }
            return command;
        }
    }
}
