// Stand-in for macOS Foundation: the protocol of a network service browser's delegate.
namespace Foundation
{
    public interface INSNetServiceBrowserDelegate
    {
    }
}
