/*
 * Builds a shop-for-supplies Uri for a device and an origin string, asynchronously.
 */
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;

namespace IXVEVO.ExtensionsVm.Abstractions
{
    public interface IShopForSuppliesVm
    {
        Task<System.Uri> GetShopForSuppliesUri(DeviceDataContract device, string origin);
    }
}
