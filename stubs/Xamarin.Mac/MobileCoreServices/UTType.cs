// Stand-in for macOS MobileCoreServices: uniform type identifiers.
namespace MobileCoreServices
{
    public static class UTType
    {
        public static string JPEG => "public.jpeg";

        public static string PNG => "public.png";
    }
}
