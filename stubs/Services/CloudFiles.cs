// Stand-in server: the sample files a cloud file service serves (Data/Cloud/<service>/, its folders and
// files), their ids, their pages, and the refusal of a request that carries no signed-in user's token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace StandInServices
{
    internal static class CloudFiles
    {
        public static string Root(string service)
        {
            return StandInService.DataFile(Path.Combine("Cloud", service));
        }

        /// <summary>
        /// The id of a file or folder: its path under the service's folder, URL-safe.
        /// </summary>
        public static string Id(string service, string path)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(Path.GetRelativePath(Root(service), path))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// The path of the id's file or folder, or null for an id of none.
        /// </summary>
        public static string PathOf(string service, string id)
        {
            try
            {
                var base64 = id.Replace('-', '+').Replace('_', '/');
                var relative = Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=')));
                return Within(service, relative);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// The path under the service's folder, or null where it is no file or folder there.
        /// </summary>
        public static string Within(string service, string relative)
        {
            var root = Path.GetFullPath(Root(service));
            var path = Path.GetFullPath(Path.Combine(root, relative.TrimStart('/')));
            return (path == root || path.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal)) && (File.Exists(path) || Directory.Exists(path)) ? path : null;
        }

        /// <summary>
        /// The folders and files of a folder, in name order (folders first).
        /// </summary>
        public static List<string> Entries(string folder)
        {
            return Directory.GetDirectories(folder).OrderBy(p => p, StringComparer.Ordinal).Concat(Directory.GetFiles(folder).OrderBy(p => p, StringComparer.Ordinal)).ToList();
        }

        /// <summary>
        /// The page of the list from the token (the place where it starts; none for the first), and the
        /// next page's token (null after the last).
        /// </summary>
        public static List<string> Page(List<string> all, int size, string token, out string next)
        {
            var start = int.TryParse(token, out var s) ? s : 0;
            size = size > 0 ? size : 100;
            next = start + size < all.Count ? (start + size).ToString() : null;
            return all.Skip(start).Take(size).ToList();
        }

        public static string MimeType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".pdf": return "application/pdf";
                default: return "text/plain";
            }
        }

        /// <summary>
        /// False, having answered 401, where the request carries no signed-in user's token.
        /// </summary>
        public static bool SignedIn(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (OAuthService.UserOf(request) != null)
            {
                return true;
            }
            StandInService.WriteJson(response, 401, new { error = new { code = 401, message = "Request had invalid authentication credentials.", status = "UNAUTHENTICATED" } });
            return false;
        }

        public static void WriteFile(HttpListenerResponse response, string path)
        {
            var bytes = File.ReadAllBytes(path);
            response.StatusCode = 200;
            response.ContentType = MimeType(path);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
