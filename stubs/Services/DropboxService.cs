// Stand-in for Dropbox's API (v2): the folders and files of Data/Cloud/Dropbox listed a folder and a page
// at a time (list_folder, list_folder/continue), the signed-in account, and a file's content (download,
// its path in the Dropbox-API-Arg header). Only a signed-in user's token is answered.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class DropboxService : StandInService
    {
        private const string Service = "Dropbox";

        public override string Prefix => "/dropbox/";

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            if (!CloudFiles.SignedIn(request, response))
            {
                return;
            }
            switch (path)
            {
                case "api/2/files/list_folder":
                    var argument = JObject.Parse(ReadBody(request));
                    List(response, (string)argument["path"] ?? string.Empty, 0, (int?)argument["limit"] ?? 0);
                    break;
                case "api/2/files/list_folder/continue":
                    var cursor = Encoding.UTF8.GetString(Convert.FromBase64String((string)JObject.Parse(ReadBody(request))["cursor"] ?? string.Empty)).Split('\n');
                    List(response, cursor[0], int.Parse(cursor[1]), int.Parse(cursor[2]));
                    break;
                case "api/2/users/get_current_account":
                    var email = OAuthService.UserOf(request);
                    // Only the email and a display name cut from the email's local part are
                    // answered, where Dropbox also returns the account id and the user's own name
                    // parts.
                    WriteJson(response, 200, new { email, name = new { display_name = email.Split('@')[0] } });
                    break;
                case "content/2/files/download":
                    var file = CloudFiles.Within(Service, (string)JObject.Parse(request.Headers["Dropbox-API-Arg"] ?? "{}")["path"] ?? string.Empty);
                    if (file == null || !File.Exists(file))
                    {
                        WriteJson(response, 409, new { error_summary = "path/not_found/" });
                        return;
                    }
                    CloudFiles.WriteFile(response, file);
                    break;
                default:
                    Write(response, 404, "text/plain", "No Dropbox endpoint " + path);
                    break;
            }
        }

        private static void List(HttpListenerResponse response, string folderPath, int start, int limit)
        {
            var folder = CloudFiles.Within(Service, folderPath);
            if (folder == null || !Directory.Exists(folder))
            {
                WriteJson(response, 409, new { error_summary = "path/not_found/" });
                return;
            }
            var page = CloudFiles.Page(CloudFiles.Entries(folder), limit, start.ToString(), out var next);
            var root = CloudFiles.Root(Service);
            // File entries carry only tag, name, id and the two paths, without the size, revision
            // and modification times that Dropbox's file metadata gives.
            var entries = page.Select(p => new JObject
            {
                [".tag"] = Directory.Exists(p) ? "folder" : "file",
                ["name"] = Path.GetFileName(p),
                ["id"] = "id:" + CloudFiles.Id(Service, p),
                ["path_lower"] = "/" + Path.GetRelativePath(root, p).Replace('\\', '/').ToLowerInvariant(),
                ["path_display"] = "/" + Path.GetRelativePath(root, p).Replace('\\', '/')
            });
            var cursor = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{folderPath}\n{next ?? (start + page.Count).ToString()}\n{limit}"));
            WriteJson(response, 200, new { entries, cursor, has_more = next != null });
        }
    }
}
