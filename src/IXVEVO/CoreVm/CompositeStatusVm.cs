/*
 * Holds the parts of one printer's status text as bindable properties, each stored through
 * SetProperty of BindableBase. After each status read, DeviceVm fills IoRef, AlertDetails,
 * IsAssociated and PrinterStatus, in that order. It then reads PrinterStatus and IsAssociated back
 * to pick its status icon, so these must be set before that pick.
 */
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.CoreVm
{
    /// <summary>
    /// What a printer's status text is made of: its status, the alert behind it, and the facts
    /// that change how it reads.
    /// </summary>
    public class CompositeStatusVm : BindableBase, ICompositeStatusVm
    {
        private StatusType _printerStatus;
        private string _ioRef;
        private ProductAlertDetails _alertDetails;
        private bool _isAssociated;
        private string _supplyType;
        private bool _isUpdOrEprintDriverInstalled;
        private bool _showProgressRing;

        public StatusType PrinterStatus
        {
            get { return _printerStatus; }
            set { SetProperty(ref _printerStatus, value); }
        }

        public string IoRef
        {
            get { return _ioRef; }
            set { SetProperty(ref _ioRef, value); }
        }

        public ProductAlertDetails AlertDetails
        {
            get { return _alertDetails; }
            set { SetProperty(ref _alertDetails, value); }
        }

        /// <summary>
        /// Starts from the device record in DeviceVm's constructor and is read again from the
        /// record on every status read.
        /// </summary>
        public bool IsAssociated
        {
            get { return _isAssociated; }
            set { SetProperty(ref _isAssociated, value); }
        }

        public string SupplyType
        {
            get { return _supplyType; }
            set { SetProperty(ref _supplyType, value); }
        }

        public bool IsUpdOrEprintDriverInstalled
        {
            get { return _isUpdOrEprintDriverInstalled; }
            set { SetProperty(ref _isUpdOrEprintDriverInstalled, value); }
        }

        public bool ShowProgressRing
        {
            get { return _showProgressRing; }
            set { SetProperty(ref _showProgressRing, value); }
        }

        /// <summary>
        /// A one-line summary that DeviceVm writes to its log when a status read ends; AlertDetails
        /// and the last two flags are not in it.
        /// </summary>
        public override string ToString()
        {
            return $"{PrinterStatus} ioRef:{IoRef} associated:{IsAssociated} supplyType:{SupplyType}";
        }
    }
}
