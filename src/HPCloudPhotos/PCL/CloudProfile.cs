using System.IO;

namespace HPCloudPhotos.PCL
{
    /// <summary>
    /// The signed-in user of a cloud source.
    /// </summary>
    public class CloudProfile
    {
        public string UserEmail { get; set; }

        public Stream UserPicture { get; set; }
    }
}
