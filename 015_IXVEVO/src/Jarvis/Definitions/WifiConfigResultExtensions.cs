namespace IXVEVO.Jarvis.Definitions
{
    public static class WifiConfigResultExtensions
    {
        /// <summary>
        /// The result of joining a network as a configuration result: a join the network refused
        /// counts as bad credentials, one that could not be tried as an error.
        /// </summary>
        public static WifiConfigResult As(WifiConnectResult connectResult)
        {
            switch (connectResult)
            {
                case WifiConnectResult.Success:
                    return WifiConfigResult.Success;
                case WifiConnectResult.NotSuccess:
                    return WifiConfigResult.BadCredentials;
                default:
                    return WifiConfigResult.Error;
            }
        }
    }
}
