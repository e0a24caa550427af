using System.Collections.Generic;

namespace HPResourceInstance.Abstractions
{
    /// <summary>
    /// Base of the program's resource modules. Constructing a module registers it under its id; its
    /// resource instance is made on first use, so a subclass can still set RelativePath in its own
    /// constructor.
    /// </summary>
    public class ResourceModule
    {
        private static readonly Dictionary<ResourceModuleId, ResourceModule> _modules = new Dictionary<ResourceModuleId, ResourceModule>();
        private IResourceInstance _instance;

        public ResourceModule(ResourceModuleId moduleId)
        {
            ModuleId = moduleId;
            RelativePath = ".Localization.Resources";
            lock (_modules)
            {
                _modules[moduleId] = this;
            }
        }

        public ResourceModuleId ModuleId { get; }

        /// <summary>
        /// Appended to the module assembly's name to form the resource base name.
        /// </summary>
        public string RelativePath { get; protected set; }

        public IResourceInstance Instance
        {
            get
            {
                if (_instance == null)
                {
                    var instance = new IXVEVO.ResourceInstance.HPResourceInstance();
                    instance.Initialize(GetType().Assembly, RelativePath, this);
                    _instance = instance;
                }
                return _instance;
            }
        }

        /// <summary>
        /// The instance of the module registered under the id, or of the default module where no
        /// module has that id.
        /// </summary>
        public static IResourceInstance GetRegisteredInstance(ResourceModuleId moduleId)
        {
            ResourceModule module;
            lock (_modules)
            {
                if (!_modules.TryGetValue(moduleId, out module))
                {
                    _modules.TryGetValue(ResourceModuleId.Default, out module);
                }
            }
            return module?.Instance;
        }
    }
}
