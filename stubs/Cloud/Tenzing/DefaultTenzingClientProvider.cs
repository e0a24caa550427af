// Stand-in for the vendor's Tenzing web service client (Chimera.BackendServices.Tenzing): the default
// client TenzingClientProvider hands out; nothing in the program calls it.
namespace Chimera.BackendServices.Tenzing
{
    public class DefaultTenzingClientProvider : ITenzingClient
    {
    }
}
