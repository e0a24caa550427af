/*
 * Callback signature that receives the sender and an INetworkInfo for the current network.
 */
namespace IXVEVO.Jarvis.Definitions
{
    public delegate void CurrentNetworkChangedHandler(object sender, INetworkInfo currentNetwork);
}
