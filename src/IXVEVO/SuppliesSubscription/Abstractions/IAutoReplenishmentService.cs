/*
 * Defines async queries of auto replenishment enrollment and service management info, both keyed
 * by device make and model, serial number, product number and region.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Storage.Credentials;
using System.Net.Http;
using IXVEVO.Jarvis.Http;
using System.Net.Http.Headers;
using IXVEVO.SuppliesSubscription.Abstractions;

namespace IXVEVO.SuppliesSubscription.Abstractions
{
    public static class Conventions
    {
        public const string DATA_TYPE_JSON = "application/json";
        /// <summary>
        /// Starts with a slash, so it suits appending to a base address that has none at its end.
        /// </summary>
        public const string SERVICE_MGMT = "/api/v1/servicemanagement";
    }

    public interface IAutoReplenishmentService
    {
        Task<bool> IsDeviceEnrolled(string deviceMakeAndModel, string deviceSerialNumber, string deviceProductNumber, string deviceRegion);
        Task<ServiceManagementInfo> GetServiceManagementInfo(string deviceMakeAndModel, string deviceSerialNumber, string deviceProductNumber, string deviceRegion);
    }

}
