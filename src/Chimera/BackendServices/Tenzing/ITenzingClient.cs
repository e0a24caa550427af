namespace Chimera.BackendServices.Tenzing
{
    /// <summary>
    /// A client of the Tenzing (scan job) web service, handed out by TenzingClientProvider.
    /// </summary>
    public interface ITenzingClient
    {
    }
}
