 /*
  * Wraps an extension's capabilities object so its commands can be looked up by key name, and so
  * each command's title and description resource ids resolve to text through the capabilities'
  * resource instance.
  */
 using IXVEVO.ExtensionsVm.ExtensionBase;
using IXVEVO.ExtensionViewModels.CommonUi;
using System.Linq;

namespace IXVEVO.CoreVm
{
    public class ExtensionCapabilitiesVm : IExtensionCapabilitiesVm
    {
        readonly IExtensionCapabilities _extCapabilities;

        public string KeyName { get; set; }

        public ExtensionCapabilitiesVm(IExtensionCapabilities extCapabilities)
        {
            _extCapabilities = extCapabilities;
            // KeyName is read once here and has a public setter, so it can later differ from the
            // wrapped object's value.
            KeyName = extCapabilities.KeyName;
        }

        public string GetTitle(IExtensionCommand command)
        {
            return _extCapabilities.ResourceInstance.GetString(command.DisplayNameResId);
        }

        public string GetDescription(IExtensionCommand command)
        {
            return _extCapabilities.ResourceInstance.GetString(command.DescriptionResId);
        }

        public IExtensionCommand GetCommand(string cmd)
        {
            IExtensionCommand c = null;
            if (_extCapabilities != null)
            {
               // string.Equals is case-sensitive here; with duplicate keys the first command wins,
               // and null is returned when none matches.
               c = _extCapabilities.Commands.Where(command =>
                {
                    return command.KeyName.Equals(cmd);
                }).FirstOrDefault();
            }
            return c;
        }
    }
}
