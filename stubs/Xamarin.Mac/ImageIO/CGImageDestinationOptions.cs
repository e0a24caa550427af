// Stand-in for macOS ImageIO: how CGImageDestination writes an image; the stand-in takes its defaults.
namespace ImageIO
{
    public class CGImageDestinationOptions
    {
    }
}
