// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): whom a consent is about, a device.
namespace IXVEVO.AlpacaService
{
    public class DataSubject
    {
        public string DeviceId { get; set; }

        public Address Address { get; set; }
    }
}
