namespace IXVEVO.Jarvis.SysUtils
{
    public static class SsidExtensions
    {
        /// <summary>
        /// Whether the network is the setup network of a printer in setup mode.
        /// </summary>
        public static bool IsBeaconNetwork(this string ssid)
        {
            return HPSystemUtilities_Base.IsBeaconNetwork(ssid);
        }
    }
}
