using System.Collections.ObjectModel;

namespace IXVEVO.ExtensionViewModels.CommonUi
{    
    /// <summary>
    /// A titled group of function tiles.
    /// </summary>
    public partial interface IFunctionalGroupVm
    {
    }
}
