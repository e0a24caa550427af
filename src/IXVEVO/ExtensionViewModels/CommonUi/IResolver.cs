/*
 * Gives access to the view model list, the shell title bar, a container lookup by type, and a
 * factory for HTTP providers.
 */
using System.Collections.Generic;
using IXVEVO.Jarvis.Http;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public interface IResolver
    {
        List<IViewModel> ViewModels { get; }
        IShellTitleBar Shell { get; set; }
        T ResolveFromContainer<T>();
        IHttpProvider CreateHttpProvider();
    }
}
