using Newtonsoft.Json;

namespace HPCloudPhotos.PCL
{
    /// <summary>
    /// A file or folder as Dropbox lists it; ".tag" tells which.
    /// </summary>
    public class DropboxEntry
    {
        [JsonProperty(".tag")]
        public string tag { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("path_display")]
        public string path_display { get; set; }
    }
}
