/*
 * Rebuilds a bound list of private pickup choices, on then off, with their resource texts, but
 * only for a device that reports cloud pull support.
 */
using System.Collections.ObjectModel;
using IXVEVO.CoreVm;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// The private pickup modes offered for a printer that can hold jobs for pickup in the cloud.
    /// </summary>
    public class PrivatePickupModeMapping
    {
        private readonly IResourceInstance _resourceInstance;

        public PrivatePickupModeMapping(IResourceInstance resourceInstance)
        {
            _resourceInstance = resourceInstance;
        }

        public void CreateCollection(ObservableCollection<IIppPrivatePickupMode> collection, SmartAppDeviceDataContract device)
        {
            collection.Clear();
            // A null device, or a flag that is false or unset, leaves the collection empty after
            // the clear instead of keeping earlier choices.
            if (device?.IsCloudPullSupported == true)
            {
                collection.Add(new IppPrivatePickupMode { IppIdentifier = PrivatePickupMode.On, LocalizedName = _resourceInstance.GetString("IppPrivatePickup_On") });
                collection.Add(new IppPrivatePickupMode { IppIdentifier = PrivatePickupMode.Off, LocalizedName = _resourceInstance.GetString("IppPrivatePickup_Off") });
            }
        }
    }
}
