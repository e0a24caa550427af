// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): why an ink subscription alert was raised.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum AlertDetailsSubscriptionErrorEnum
    {
        SubscriptionError,
        NotConnectedToServer
    }
}
