// Stand-in for macOS Foundation: the protocol of a network service's delegate.
namespace Foundation
{
    public interface INSNetServiceDelegate
    {
    }
}
