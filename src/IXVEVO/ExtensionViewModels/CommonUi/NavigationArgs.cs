
/*
 * Bundles the target page, its view model, the navigation service, the resolver and an optional
 * parameter for one navigation.
 */
namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public class NavigationArgs
    {
        public PageId PageKey { get; set; }

        public IViewModel ViewModel { get; set; }

        public INavigationService Navigation { get; set; }

        public IResolver Resolver { get; set; }
        public object Parameter { get; set; }
    }
}
