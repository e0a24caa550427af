/*
 * Holds the shared state of a content page: a title bar reference plus flags for the back button
 * and for the visibility and on/off state of the app usage and virtual alerts promo opt-in items.
 */
namespace IXVEVO.ExtensionsVm.PrinterControlContentVm.DataClasses
{
    using IXVEVO.ExtensionViewModels.CommonUi;

    public class ContentCommonData
    {
        #region private
        /// <summary>
        /// Every flag starts true, so a new instance shows both opt-in items visible and switched
        /// on, with the back button visible, until a caller sets otherwise.
        /// </summary>
        private bool _isAppUsageOptInItemVisible = true;
        private bool _isVirtualAlertsPromoOptInItemVisible = true;

        private bool _isAppUsageOptInOn = true;
        private bool _isVirtualAlertsPromoOptInOn = true;

        private bool _isBackButtonVisible = true;
        #endregion

        /// <summary>
        /// Stays null until a caller assigns it, because nothing in this class creates one.
        /// </summary>
        public IShellTitleBar ShellTitleBar { get; set; }

        /// <summary>
        /// The setters here only store the value and raise no change notification.
        /// </summary>
        public bool IsBackButtonVisible
        {
            get
            {
                return _isBackButtonVisible;
            }
            set
            {
                _isBackButtonVisible = value;
            }
        }

        public bool IsAppUsageOptInItemVisible
        {
            get
            {
                return _isAppUsageOptInItemVisible;
            }
            set
            {
                _isAppUsageOptInItemVisible = value;
            }
        }

        public bool IsVirtualAlertsPromoOptInItemVisible
        {
            get
            {
                return _isVirtualAlertsPromoOptInItemVisible;
            }
            set
            {
                _isVirtualAlertsPromoOptInItemVisible = value;
            }
        }

        public bool IsAppUsageOptInOn
        {
            get
            {
                return _isAppUsageOptInOn;
            }
            set
            {
                _isAppUsageOptInOn = value;
            }
        }

        public bool IsVirtualAlertsPromoOptInOn
        {
            get
            {
                return _isVirtualAlertsPromoOptInOn;
            }
            set
            {
                _isVirtualAlertsPromoOptInOn = value;
            }
        }
    }
}
