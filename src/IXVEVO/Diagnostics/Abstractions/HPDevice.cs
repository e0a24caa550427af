/*
 * Carries one device's identity and addressing details (model, serial, network address, host name,
 * UUId, vendor and product IDs, connection kind) as unchecked auto-properties.
 */
namespace IXVEVO.Diagnostics.Abstractions
{
    public class HPDevice
    {
        #region Properties
        public string ModelName { get; set; }
        public string SerialNumber { get; set; }
        public string IpAddress { get; set; }
        public string HostName { get; set; }
        public string UUId { get; set; }
        public uint VendorId { get; set; }
        public uint ProductId { get; set; }
        public DeviceConnection Connection { get; set; }
        #endregion
    }
}
