/*
 * Holds the display data for one destination entry in a list. SubTitle, ShowNotAdded and
 * ShowSubTitle call OnPropertyChanged on every set, even when the value is unchanged. Title,
 * ItemName and Icon are plain auto-properties with no such call.
 */
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.SmartTasks
{
    public abstract class DestinationListItem : BindableBase
    {
        private bool _showSubTitle;
        private bool _showNotAdded;
        private string _subTitle;

        /// <summary>
        /// Null here; the generic subclass overrides it to return its type argument.
        /// </summary>
        public virtual System.Type DestinationType => null;
        public string Title { get; set; }
        public string ItemName { get; set; }
        public string SubTitle
        {
            get => _subTitle;
            set
            {
                _subTitle = value;
                OnPropertyChanged(nameof(SubTitle));
            }
        }
        public string Icon { get; set; }
        public bool ShowNotAdded
        {
            get => _showNotAdded;
            set
            {
                _showNotAdded = value;
                OnPropertyChanged(nameof(ShowNotAdded));
            }
        }
        public bool ShowSubTitle
        {
            get => _showSubTitle;
            set
            {
                _showSubTitle = value;
                OnPropertyChanged(nameof(ShowSubTitle));
            }
        }
    }
}
