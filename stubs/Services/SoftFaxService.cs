// Stand-in for the vendor's fax service (under /softfax/): holds fax sessions, the tokens they were made with,
// uploads and the faxes sent. v1/sessions makes a session for a signed-in user's token (201 with the fax page's
// address in Location; 401 without a token), v1/uploads gives an upload id for a token a session was made with
// (401 without a token, 403 where no session knows it), v1/uploads/{id}/files keeps a file of an upload. The fax
// page (fax?session_id=) lists its upload's files; its links carry the page's callbacks (files, photos, camera,
// scanner, goback) to the session's callback address, or sessionexpired once the session is an hour old. Send
// keeps the upload's files as a fax of the user's; the history lists the user's faxes, with a download callback
// for them as a PDF (history.pdf).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class SoftFaxService : StandInService
    {
        private static readonly TimeSpan SessionLifetime = TimeSpan.FromHours(1);

        private readonly object _lock = new object();
        private readonly Dictionary<string, JObject> _sessions = new Dictionary<string, JObject>();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<string, List<KeyValuePair<string, byte[]>>> _uploads = new Dictionary<string, List<KeyValuePair<string, byte[]>>>();
        private readonly Dictionary<string, List<string>> _faxes = new Dictionary<string, List<string>>();

        public override string Prefix => "/softfax/";

        /// <summary>
        /// The names of the files kept for the upload.
        /// </summary>
        public List<string> Files(string uploadId)
        {
            lock (_lock)
            {
                return _uploads.TryGetValue(uploadId, out var files) ? files.Select(f => f.Key).ToList() : new List<string>();
            }
        }

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            lock (_lock)
            {
                var post = request.HttpMethod == "POST";
                var parts = path.Split('/');
                if (post && path == "v1/sessions")
                {
                    CreateSession(request, response, JObject.Parse(ReadBody(request)));
                }
                else if (post && path == "v1/uploads")
                {
                    var token = (string)JObject.Parse(ReadBody(request))["smart_token"];
                    if (string.IsNullOrEmpty(token) || !_tokens.Contains(token))
                    {
                        Write(response, string.IsNullOrEmpty(token) ? 401 : 403, "text/plain", "No fax session for the token");
                        return;
                    }
                    WriteJson(response, 201, new { upload_id = NewUpload() });
                }
                else if (post && parts.Length == 4 && parts[1] == "uploads" && parts[3] == "files")
                {
                    var signedIn = (request.Headers["Authorization"] ?? string.Empty).Replace("Bearer", string.Empty).Trim().Length > 0;
                    if (!signedIn || !_uploads.TryGetValue(parts[2], out var files))
                    {
                        Write(response, signedIn ? 403 : 401, "text/plain", "No such upload");
                        return;
                    }
                    var data = new MemoryStream();
                    request.InputStream.CopyTo(data);
                    files.Add(new KeyValuePair<string, byte[]>(request.QueryString["name"], data.ToArray()));
                    WriteJson(response, 201, new { });
                }
                else if (!post && _sessions.TryGetValue(request.QueryString["session_id"] ?? string.Empty, out var session))
                {
                    Page(request, response, path, session);
                }
                else
                {
                    Write(response, 404, "text/plain", "No fax resource " + path);
                }
            }
        }

        private void CreateSession(HttpListenerRequest request, HttpListenerResponse response, JObject session)
        {
            var token = (string)session["smart_token"];
            if (string.IsNullOrEmpty(token))
            {
                Write(response, 401, "text/plain", "Not signed in");
                return;
            }
            var id = Guid.NewGuid().ToString("N");
            var uploadId = (string)session["upload_id"];
            if (string.IsNullOrEmpty(uploadId) || !_uploads.ContainsKey(uploadId))
            {
                session["upload_id"] = NewUpload();
            }
            session["created"] = DateTime.UtcNow;
            _sessions[id] = session;
            _tokens.Add(token);
            var page = (int)session["page_name"] == 1 ? "history" : "fax";
            response.AddHeader("Location", $"http://{request.Url.Authority}{Prefix}{page}?session_id={id}");
            WriteJson(response, 201, new { session_id = id });
        }

        private string NewUpload()
        {
            var id = Guid.NewGuid().ToString("N");
            _uploads[id] = new List<KeyValuePair<string, byte[]>>();
            return id;
        }

        private void Page(HttpListenerRequest request, HttpListenerResponse response, string path, JObject session)
        {
            var id = request.QueryString["session_id"];
            var callback = (string)session["callback_schema"];
            var user = (string)session["email_id"];
            var uploadId = (string)session["upload_id"];
            var files = _uploads[uploadId];
            if (!_faxes.TryGetValue(user, out var faxes))
            {
                faxes = _faxes[user] = new List<string>();
            }
            if (DateTime.UtcNow - (DateTime)session["created"] > SessionLifetime)
            {
                WritePage(response, "Fax session expired", new[] { ("Start again", $"{callback}?action=sessionexpired") });
            }
            else if (path == "fax")
            {
                var links = new[] { "Files", "Photos", "Camera", "Scanner" }.Select(a => (a, $"{callback}?action={a.ToLowerInvariant()}&upload_id={uploadId}"))
                    .Concat(new[] { ("Send", $"send?session_id={id}"), ("History", $"history?session_id={id}"), ("Back", $"{callback}?action=goback") });
                WritePage(response, $"Fax from {user}: " + (files.Count == 0 ? "no files" : string.Join(", ", files.Select(f => $"{f.Key} ({f.Value.Length} bytes)"))), links);
            }
            else if (path == "send" || path == "history")
            {
                if (path == "send" && files.Count > 0)
                {
                    faxes.Add($"{DateTime.Now:yyyy-MM-dd HH:mm} to the printer {session.SelectToken("device_info.product_number")}: {string.Join(", ", files.Select(f => f.Key))}");
                    files.Clear();
                }
                var download = $"http://{request.Url.Authority}{Prefix}history.pdf?session_id={id}";
                WritePage(response, $"Fax history of {user}: " + (faxes.Count == 0 ? "no faxes" : string.Join("; ", faxes)), new[] { ("Download", $"{callback}?action=download&content_url={Uri.EscapeDataString(download)}"), ("Back", $"fax?session_id={id}") });
            }
            else if (path == "history.pdf")
            {
                var pdf = Pdf(new[] { "Fax history of " + user }.Concat(faxes));
                response.ContentType = "application/pdf";
                response.ContentLength64 = pdf.Length;
                response.OutputStream.Write(pdf, 0, pdf.Length);
            }
            else
            {
                Write(response, 404, "text/plain", "No fax page " + path);
            }
        }

        private static void WritePage(HttpListenerResponse response, string title, IEnumerable<(string Text, string Address)> links)
        {
            var page = new StringBuilder($"<html><head><title>{WebUtility.HtmlEncode(title)}</title></head><body><h1>{WebUtility.HtmlEncode(title)}</h1>");
            page.Append(string.Concat(links.Select(l => $"<a href=\"{WebUtility.HtmlEncode(l.Address)}\">{l.Text}</a> ")));
            Write(response, 200, "text/html", page.Append("</body></html>").ToString());
        }

        /// <summary>
        /// A one-page PDF of the lines of text.
        /// </summary>
        private static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = "BT /F1 12 Tf 72 720 Td 16 TL " + string.Concat(lines.Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") ' ")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {text.Length} >>\nstream\n{text}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n").Append(string.Concat(offsets.Select(o => $"{o:D10} 00000 n \n")));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
