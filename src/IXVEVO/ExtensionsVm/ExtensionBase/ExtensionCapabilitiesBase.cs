using System;
using System.Collections;
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;


namespace IXVEVO.ExtensionsVm.ExtensionBase
{
    /// <summary>
    /// This class represents an IExtensionCapabilities object.
    /// </summary>
    public abstract class ExtensionCapabilitiesBase : IExtensionCapabilities
    {
        /// <summary>
        /// The list of commands
        /// </summary>
        readonly List<IExtensionCommand> _commands;

        protected ILogHelper Logger { get; private set; }

        /// <summary>
        /// Gets the name of the identifier.
        /// </summary>
        public string KeyName { get; protected set; }

        /// <summary>
        /// Builds the command for a key from its property dictionary.
        /// </summary>
        public abstract IExtensionCommand CreateCommand(string commandKey,
            IDictionary<string, string> properties, IDeviceManager deviceManager);

        /// <summary>
        /// Gets the resource instance.
        /// </summary>
        /// <value>The resource instance.</value>
        public IResourceInstance ResourceInstance { get; protected set; }

        /// <summary>
        /// Gets the resource id of the display name.
        /// </summary>
        public string DisplayNameResId { get; protected set; }

        public string DescriptionResId { get; protected set; }

        /// <summary>
        /// List of commands provided by this Extension
        /// </summary>
        public IList<IExtensionCommand> Commands
        {
            // Returns the live backing list, so items that callers add or remove change this
            // extension's commands directly.
            get { return _commands; }
        }

        /// <summary>
        /// keyName must be non-empty; null or empty throws ArgumentNullException. The logger is not
        /// checked and may be null. The display name and description ids start empty for subclasses
        /// to set.
        /// </summary>
        protected ExtensionCapabilitiesBase(string keyName, ResourceModuleId moduleId, ILogHelper logger)
        {
            if (string.IsNullOrEmpty(keyName))
            {
                throw new ArgumentNullException("keyName");
            }
            Logger = logger;
            ResourceInstance = ResourceModule.GetRegisteredInstance(moduleId);
            KeyName = keyName;
            DisplayNameResId = string.Empty;
            DescriptionResId = string.Empty;
            _commands = new List<IExtensionCommand>();
        }        
    }
}
