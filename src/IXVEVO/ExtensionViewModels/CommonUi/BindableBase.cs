using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// Base of the view models: property change notification, and the page a view model serves
    /// with its place in a master/detail layout.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged, IViewModel
    {
        private ObservableCollection<MasterItemHeader> _masterGroupsList;
        private MasterItemRec _selectedDetail;
        private bool _showMasterOnly;
        private bool _showMasterAndDetail;
        private DeviceAuthenticationVm _deviceAuthentication;

        protected BindableBase() : this(PageId.None, PageId.None)
        {
        }

        protected BindableBase(PageId thisPageId, PageId masterPageId = PageId.None)
        {
            ThisPageId = thisPageId;
            MasterPageId = masterPageId;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and raises PropertyChanged, unless the value is already there. Returns
        /// whether it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// The printer's administrator sign-in, for the operations this view model asks of the
        /// printer.
        /// </summary>
        public DeviceAuthenticationVm DeviceAuthentication => _deviceAuthentication ?? (_deviceAuthentication = new DeviceAuthenticationVm());

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #region IViewModel

        public PageId ThisPageId { get; }

        public PageId MasterPageId { get; }

        public INavigationService Navigation { get; set; }

        public bool HasMasterPage => MasterPageId != PageId.None;

        public IViewModel MasterPageVm => HasMasterPage ? Navigation?.GetViewModel(MasterPageId) : null;

        public ObservableCollection<MasterItemHeader> MasterGroupsList
        {
            get { return _masterGroupsList; }
            set { SetProperty(ref _masterGroupsList, value); }
        }

        public MasterItemRec SelectedDetail
        {
            get { return _selectedDetail; }
            set { SetProperty(ref _selectedDetail, value); }
        }

        public bool IsMasterPage => MasterGroupsList != null;

        public bool ShowMasterOnly
        {
            get { return _showMasterOnly; }
            set { SetProperty(ref _showMasterOnly, value); }
        }

        public bool ShowMasterAndDetail
        {
            get { return _showMasterAndDetail; }
            set { SetProperty(ref _showMasterAndDetail, value); }
        }

        /// <summary>
        /// A master page whose list has not been built yet needs it built before it is shown.
        /// </summary>
        public virtual bool NeedsUpdateMasterDetail => false;

        public bool IsPageTypeWizard { get; set; }

        public virtual Task InitMasterDetail(object optionalObject = null)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Selects the master list's entry for the page.
        /// </summary>
        public virtual void UpdateMasterSelection(PageId pageId)
        {
            SelectedDetail = MasterGroupsList?.SelectMany(g => g.ChildItems).FirstOrDefault(r => r.ExtensionPageId == pageId) ?? SelectedDetail;
        }

        #endregion
    }
}
