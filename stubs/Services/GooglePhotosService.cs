// Stand-in for Google Photos' library API: the albums (the folders of Data/Cloud/GooglePhotos), all the
// photos or an album's, a page at a time, and each photo's content at its base URL (with or without a
// size or download suffix). Only a signed-in user's token is answered.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class GooglePhotosService : StandInService
    {
        private const string Service = "GooglePhotos";

        public override string Prefix => "/googlephotos/";

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            if (!CloudFiles.SignedIn(request, response))
            {
                return;
            }
            var root = CloudFiles.Root(Service);
            if (path == "v1/albums")
            {
                // All albums come back in one answer with no page token, where the Photos API
                // pages its album list.
                var albums = Directory.GetDirectories(root).OrderBy(d => d).Select(d => new
                {
                    id = CloudFiles.Id(Service, d),
                    title = Path.GetFileName(d),
                    mediaItemsCount = Directory.GetFiles(d).Length.ToString(),
                    coverPhotoBaseUrl = BaseUrl(request, Directory.GetFiles(d).OrderBy(f => f).FirstOrDefault())
                });
                WriteJson(response, 200, new { albums });
            }
            else if (path == "v1/mediaItems")
            {
                var all = Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f).ToList();
                WriteItems(request, response, all, int.TryParse(request.QueryString["pageSize"], out var size) ? size : 0, request.QueryString["pageToken"]);
            }
            else if (path == "v1/mediaItems:search" && request.HttpMethod == "POST")
            {
                var search = JObject.Parse(ReadBody(request));
                // An album id is required here, whereas the Photos API lists the whole library for
                // a search with neither album nor filters.
                var album = CloudFiles.PathOf(Service, (string)search["albumId"] ?? string.Empty);
                if (album == null || !Directory.Exists(album))
                {
                    WriteJson(response, 400, new { error = new { code = 400, message = "No such album.", status = "INVALID_ARGUMENT" } });
                    return;
                }
                WriteItems(request, response, Directory.GetFiles(album).OrderBy(f => f).ToList(), (int?)search["pageSize"] ?? 0, (string)search["pageToken"]);
            }
            else if (path.StartsWith("media/"))
            {
                // A size or download suffix after '=' is dropped, and the original file is always
                // sent unscaled.
                var photo = CloudFiles.PathOf(Service, path.Substring("media/".Length).Split('=')[0]);
                if (photo == null || !File.Exists(photo))
                {
                    WriteJson(response, 404, new { error = new { code = 404, message = "No such photo.", status = "NOT_FOUND" } });
                    return;
                }
                CloudFiles.WriteFile(response, photo);
            }
            else
            {
                Write(response, 404, "text/plain", "No Google Photos endpoint " + path);
            }
        }

        private static void WriteItems(HttpListenerRequest request, HttpListenerResponse response, List<string> all, int pageSize, string pageToken)
        {
            var page = CloudFiles.Page(all, pageSize, pageToken, out var next);
            var mediaItems = page.Select(f => new { id = CloudFiles.Id(Service, f), filename = Path.GetFileName(f), mimeType = CloudFiles.MimeType(f), baseUrl = BaseUrl(request, f) });
            WriteJson(response, 200, new { mediaItems, nextPageToken = next });
        }

        private static string BaseUrl(HttpListenerRequest request, string photo)
        {
            return photo == null ? null : $"http://{request.Url.Authority}/googlephotos/media/{CloudFiles.Id(Service, photo)}";
        }
    }
}
