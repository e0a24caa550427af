/*
 * Turns a composite status view model into display text through a swappable status helper, and
 * blanks the text for unknown or no-supplies states while a progress ring shows.
 */
using System;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using HPResourceInstance.Abstractions;

namespace IXVEVO.CoreVm.Converters
{
    public class StatusToStringConverter
    {
        private IStatusHelper _statusHelper = new StatusHelper();

        /// <summary>
        /// Replaceable helper; Convert calls it without a null check, so it must stay non-null.
        /// </summary>
        public IStatusHelper InternalStatusHelper
        {
            get { return _statusHelper; }
            set { _statusHelper = value; }
        }

		#region IValueConverter implementation

		public object Convert (object value, Type targetType, object parameter)
		{
			var result = "";
            if (value is ICompositeStatusVm)
			{
				var vm = value as ICompositeStatusVm;
                result = _statusHelper.GetString(vm.PrinterStatus, vm.IoRef, vm.AlertDetails, vm.SupplyType);

			    // MournSupplies is not in the default table, so both states fall back to the
			    // unknown-status text and lose their alert details.
			    if (vm.PrinterStatus == StatusType.ReadyornotAssociated ||
			        vm.PrinterStatus == StatusType.MournSupplies)
			    {
			        if (vm.ShowProgressRing)
			        {
			            result = string.Empty;
			        }
			        else
			        {
                        result = _statusHelper.GetString(StatusType.ReadyornotAssociated);
			        }
			    }
			}
			return result;
		}

		public object ConvertBack (object value, Type targetType, object parameter)
		{
            // Ignores its arguments and always returns a new ready, associated status.
            return new CompositeStatusVm { PrinterStatus = StatusType.StatusReady, IsAssociated = true, IsUpdOrEprintDriverInstalled = false } ;
		}

		#endregion
    }
}
