namespace IXVEVO.Jarvis.Http
{
    /// <summary>
    /// A printer's addresses, for HTTP to it.
    /// </summary>
    public class DeviceInfo
    {
        public string IpAddress { get; set; }

        public string HostName { get; set; }

        public string WinUsbDeviceInstancePath { get; set; }
    }
}
