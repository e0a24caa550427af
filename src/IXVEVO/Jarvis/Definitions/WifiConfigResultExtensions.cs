namespace IXVEVO.Jarvis.Definitions
{
    public static class WifiConfigResultExtensions
    {
        /// <summary>
        /// The configuration outcome of a join or leave: success stays success, a missing adapter
        /// is the program's own error, anything else is an error.
        /// </summary>
        public static WifiConfigResult As(WifiConnectResult connectResult)
        {
            switch (connectResult)
            {
                case WifiConnectResult.Success:
                    return WifiConfigResult.Success;
                case WifiConnectResult.AdapterNotFound:
                    return WifiConfigResult.InternalAppError;
                default:
                    return WifiConfigResult.Error;
            }
        }
    }
}
