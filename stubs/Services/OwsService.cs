// Stand-in for the vendor's online web setup service (OWS, under /ows/): holds printer setup sessions (v7/installs) and
// user onboarding sessions (v7/ucdeUser). A session hands out the setup actions for its printer's model (or the user
// onboarding actions) from Data/OwsSetupActions.json, one a request, in order; it records each completion it is sent
// with the session data, keeps what PUT sends, and ends when told. A string parameter "{session}" stands for the
// session's address; the session's page ({session}/page) is plain HTML naming the session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class OwsService : StandInService
    {
        private const string SessionsPath = "v7/installs";
        private const string UserSessionsPath = "v7/ucdeUser";

        private readonly List<OwsSession> _sessions = new List<OwsSession>();

        public override string Prefix => "/ows/";

        /// <summary>
        /// The sessions created so far, oldest first.
        /// </summary>
        public IReadOnlyList<OwsSession> Sessions
        {
            get
            {
                lock (_sessions)
                {
                    return _sessions.ToList();
                }
            }
        }

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            var parts = path.Trim('/').Split('/');
            var kind = parts.Length >= 2 ? parts[0] + "/" + parts[1] : path;
            if (kind != SessionsPath && kind != UserSessionsPath)
            {
                Write(response, 404, "text/plain", "No OWS resource " + path);
                return;
            }
            var baseAddress = $"http://{request.Url.Authority}{Prefix}{kind}/";
            if (parts.Length == 2 && request.HttpMethod == "POST")
            {
                var session = Create(kind == UserSessionsPath, JObject.Parse(ReadBody(request)), baseAddress);
                WriteJson(response, 201, new { id = session.Id, url = session.Url });
                return;
            }
            var found = parts.Length >= 3 ? Find(parts[2]) : null;
            if (found == null || found.IsUserSession != (kind == UserSessionsPath))
            {
                Write(response, 404, "text/plain", "No OWS session " + path);
                return;
            }
            lock (found)
            {
                Answer(found, request, response, parts.Skip(3).ToArray());
            }
        }

        private void Answer(OwsSession session, HttpListenerRequest request, HttpListenerResponse response, string[] rest)
        {
            var method = request.HttpMethod;
            if (rest.Length == 0 && method == "GET")
            {
                WriteJson(response, 200, new { id = session.Id, url = session.Url, state = session.State });
            }
            else if (rest.Length == 0 && method == "PUT")
            {
                foreach (var property in JObject.Parse(ReadBody(request)).Properties())
                {
                    if (property.Name == "state")
                    {
                        session.State = (string)property.Value;
                    }
                    else
                    {
                        session.Data[property.Name] = property.Value;
                    }
                }
                WriteJson(response, 200, new { state = session.State });
            }
            else if (rest.Length == 1 && rest[0] == "page" && method == "GET")
            {
                Write(response, 200, "text/html", $"<html><body><h1>Online setup</h1><p>Session {session.Id} for {WebUtility.HtmlEncode(session.Model ?? "a user")}</p></body></html>");
            }
            else if (rest.Length == 2 && rest[0] == "actions" && rest[1] == "next" && method == "GET")
            {
                if (session.State != OwsSession.Open)
                {
                    Write(response, 409, "text/plain", $"The session is {session.State}");
                    return;
                }
                var actions = new JArray();
                if (session.Next < session.Actions.Count)
                {
                    actions.Add(session.HandOut(session.Next++));
                }
                WriteJson(response, 200, new { actions, remaining = session.Actions.Count - session.Next });
            }
            else if (rest.Length == 3 && rest[0] == "actions" && rest[2] == "result" && method == "POST"
                && int.TryParse(rest[1], out var index) && index >= 0 && index < session.Next)
            {
                var completion = JObject.Parse(ReadBody(request));
                session.Completions.Add(new OwsCompletion((string)session.Actions[index]["command"], (int)completion["completionCode"]));
                if (completion["session"] is JObject data)
                {
                    foreach (var property in data.Properties())
                    {
                        session.Data[property.Name] = property.Value;
                    }
                }
                WriteJson(response, 200, new { });
            }
            else
            {
                Write(response, 404, "text/plain", "No OWS resource " + string.Join("/", rest));
            }
        }

        private OwsSession Create(bool isUserSession, JObject data, string baseAddress)
        {
            var model = (string)data.SelectToken("device.modelName");
            var all = JObject.Parse(File.ReadAllText(DataFile("OwsSetupActions.json")));
            var actions = isUserSession ? all["userOnboarding"] : all["models"]?[model ?? string.Empty] ?? all["default"];
            var session = new OwsSession(Guid.NewGuid().ToString("N"), isUserSession, model, data, ((JArray)actions).Cast<JObject>().ToList());
            session.Url = baseAddress + session.Id;
            lock (_sessions)
            {
                _sessions.Add(session);
            }
            return session;
        }

        private OwsSession Find(string id)
        {
            lock (_sessions)
            {
                return _sessions.FirstOrDefault(s => s.Id == id);
            }
        }
    }
}
