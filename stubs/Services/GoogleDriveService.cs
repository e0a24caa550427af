// Stand-in for Google Drive's files API (v3): the folders and files of Data/Cloud/GoogleDrive, listed by
// the query's parent and mime type a page at a time, and a file's content (alt=media). Only a signed-in
// user's token is answered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace StandInServices
{
    public class GoogleDriveService : StandInService
    {
        private const string Service = "GoogleDrive";
        private const string FolderType = "application/vnd.google-apps.folder";

        public override string Prefix => "/googledrive/drive/v3/files";

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            if (!CloudFiles.SignedIn(request, response))
            {
                return;
            }
            if (path.Length == 0)
            {
                var all = Matching(request.QueryString["q"] ?? string.Empty);
                if (all == null)
                {
                    WriteJson(response, 400, new { error = new { code = 400, message = "Invalid query.", status = "INVALID_ARGUMENT" } });
                    return;
                }
                var page = CloudFiles.Page(all, int.TryParse(request.QueryString["pageSize"], out var size) ? size : 0, request.QueryString["pageToken"], out var next);
                var files = page.Select(p => new { kind = "drive#file", id = CloudFiles.Id(Service, p), name = Path.GetFileName(p), mimeType = MimeType(p) });
                WriteJson(response, 200, new { kind = "drive#fileList", nextPageToken = next, incompleteSearch = false, files });
                return;
            }
            var file = CloudFiles.PathOf(Service, path.TrimStart('/'));
            // A file id asked for without alt=media gets 404 here, whereas Drive answers it with
            // the file's metadata.
            if (file == null || !File.Exists(file) || request.QueryString["alt"] != "media")
            {
                WriteJson(response, 404, new { error = new { code = 404, message = "File not found: " + path.TrimStart('/'), status = "NOT_FOUND" } });
                return;
            }
            CloudFiles.WriteFile(response, file);
        }

        /// <summary>
        /// The folders and files the query asks for ('id' in parents, mimeType = or != 'type', trashed),
        /// or null for a query not understood.
        /// </summary>
        private static List<string> Matching(string query)
        {
            IEnumerable<string> found = null;
            var root = CloudFiles.Root(Service);
            // Only parent, mime type and trashed terms joined by " and " are understood, and any
            // other Drive query (name contains, or, not) gets 400. A trashed term is accepted but
            // never filters, unlike Drive, where trashed = true lists trashed files.
            foreach (var term in query.Split(" and ", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                Match m;
                if ((m = Regex.Match(term, @"^'([^']*)' in parents$")).Success)
                {
                    var parent = m.Groups[1].Value == "root" ? root : CloudFiles.PathOf(Service, m.Groups[1].Value);
                    found = parent != null && Directory.Exists(parent) ? CloudFiles.Entries(parent) : new List<string>();
                }
                else if ((m = Regex.Match(term, @"^mimeType (!?=) '([^']*)'$")).Success)
                {
                    var equal = m.Groups[1].Value == "=";
                    var type = m.Groups[2].Value;
                    found = (found ?? Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
                        .Where(p => (MimeType(p) == type) == equal).ToList();
                }
                else if (!Regex.IsMatch(term, @"^trashed = (false|true)$"))
                {
                    return null;
                }
            }
            return (found ?? CloudFiles.Entries(root)).ToList();
        }

        private static string MimeType(string path)
        {
            return Directory.Exists(path) ? FolderType : CloudFiles.MimeType(path);
        }
    }
}
