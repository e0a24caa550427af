// Stand-in for macOS ImageIO: how CGImageSource makes a thumbnail.
namespace ImageIO
{
    public class CGImageThumbnailOptions
    {
        public bool CreateThumbnailFromImageAlways { get; set; }

        public bool CreateThumbnailFromImageIfAbsent { get; set; }

        /// <summary>
        /// Whether the thumbnail is turned upright by the image's orientation.
        /// </summary>
        public bool CreateThumbnailWithTransform { get; set; }
    }
}
