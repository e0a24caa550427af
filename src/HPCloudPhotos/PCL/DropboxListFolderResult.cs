using System.Collections.Generic;
using Newtonsoft.Json;

namespace HPCloudPhotos.PCL
{
    /// <summary>
    /// One page of a Dropbox folder listing; the cursor reads the next while has_more is true.
    /// </summary>
    public class DropboxListFolderResult
    {
        [JsonProperty("entries")]
        public List<DropboxEntry> entries { get; set; }

        [JsonProperty("cursor")]
        public string cursor { get; set; }

        [JsonProperty("has_more")]
        public bool has_more { get; set; }
    }
}
