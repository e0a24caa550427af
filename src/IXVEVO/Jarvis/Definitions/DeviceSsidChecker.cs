namespace IXVEVO.Jarvis.Definitions
{
    /// <summary>
    /// What a printer's own Wi-Fi network tells about the printer.
    /// </summary>
    public static class DeviceSsidChecker
    {
        /// <summary>
        /// The generation of the printer's wireless setup (AWC).
        /// </summary>
        public enum AwcVersion
        {
            None,
            Leto,
            Glo,
            V4
        }

        public enum WirelessMode
        {
            None,
            AccessPoint
        }
    }
}
