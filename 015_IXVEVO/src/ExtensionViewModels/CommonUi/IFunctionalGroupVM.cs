using System.Collections.ObjectModel;

namespace IXVEVO.ExtensionViewModels.CommonUi
{    
    /// <summary>
    /// A titled group of function tiles.
    /// </summary>
    public interface IFunctionalGroupVm
    {
        string Title { get; set; }
        string Tooltip { get; set; }
        string Glyph { get; set; }
        ObservableCollection<IDeviceFunctionVm> Items { get; set; }
        string Opacity { get; }
        string Foreground { get; set; }
        string Background { get; set; }
        bool AttentionFlag { get; set; }
        bool EnableSeparator { get; } 
        string ResourceId { get; }
        string TooltipId { get; }
    }
}
