/*
 * Declares the contract for a bindable group of device functions and a view model that implements
 * it. The constructor takes the resource and tooltip ids, glyph and separator setting from a
 * Group. It keeps the given function collection by reference, so later changes to that collection
 * show through Items. Title, Tooltip, Glyph, Opacity, Foreground, Background and AttentionFlag
 * notify through SetProperty. ResourceId, TooltipId and EnableSeparator are fixed after
 * construction.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;



namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public partial interface IFunctionalGroupVm : INotifyPropertyChanged
    {
        string ResourceId { get; }

        string TooltipId { get; }

        string Title { get; set;  }

        string Tooltip { get; set;  }

        string Glyph { get; set; }

        string Opacity { get; set; }

        string Foreground { get; set; }

        string Background { get; set; }

        bool EnableSeparator { get; }

        ObservableCollection<IDeviceFunctionVm> Items { get; set; }

        bool AttentionFlag { get; set; }
    }

    /// <summary>
    /// View model representing a group of features/functionalities in the Device App
    /// </summary>
    public class FunctionalGroupVm : BindableBase, IFunctionalGroupVm
    {

        private string _title;
        private string _tooltip;
        private string _glyph;
        private string _opacity;
        private string _foreground;
        private string _background;
        private bool _attentionFlag;

    #region MVVM Data bindable properties

        public bool EnableSeparator { get; private set; }

        public string ResourceId { get; private set; }

        public string TooltipId { get; private set; }

        public ObservableCollection<IDeviceFunctionVm> Items { get; set; }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string Tooltip
        {
            get { return _tooltip; }
            set { SetProperty(ref _tooltip, value); }
        }

        public string Glyph
        {
            get { return _glyph; }
            set { SetProperty(ref _glyph, value); }
        }

        public string Opacity
        {
            get { return _opacity; }
            set { SetProperty(ref _opacity, value); }
        }

        public string Foreground
        {
            get { return _foreground; }
            set { SetProperty(ref _foreground, value); }
        }

        public string Background
        {
            get { return _background; }
            set { SetProperty(ref _background, value);  }
        }
        
        public bool AttentionFlag
        {
            get { return _attentionFlag; }
            set { SetProperty(ref _attentionFlag, value); }
        }
        
        #endregion

        /// <summary>
        /// Title and Tooltip stay null until a caller assigns them. Opacity starts at "1.0",
        /// AttentionFlag at false and Foreground at a fixed colour string.
        /// </summary>
        public FunctionalGroupVm(Group group, ObservableCollection<IDeviceFunctionVm> functions)
        {
            ResourceId = group.ResourceId;
            TooltipId = group.TooltipId;
            Glyph = group.Glyph;
            Items = functions;
            Opacity = "1.0";
            Foreground = "#FFFFFFFF";
            AttentionFlag = false;
            EnableSeparator = group.ShowSeparatorLine;
        }
    }
}
