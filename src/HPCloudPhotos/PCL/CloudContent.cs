using System.IO;

namespace HPCloudPhotos.PCL
{
    /// <summary>
    /// One entry of a cloud source: a photo, file, album or folder, with its small picture where the
    /// source has one.
    /// </summary>
    public class CloudContent
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public ContentType Type { get; set; }

        public Stream IconStream { get; set; }

        /// <summary>
        /// Whether the entry is a file that can be downloaded (not an album or folder).
        /// </summary>
        public bool IsDownloadable { get; set; }

        public string DownloadUrl { get; set; }

        /// <summary>
        /// The address (or, for a recent photo, the path) the entry's content is read from.
        /// </summary>
        public string BaseUrl { get; set; }
    }
}
