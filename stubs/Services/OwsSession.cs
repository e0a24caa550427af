// Stand-in for the vendor's online web setup service (OWS): one setup or onboarding session, its actions, what it was
// sent and the completions reported.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServices
{
    public class OwsSession
    {
        public const string Open = "open";

        public OwsSession(string id, bool isUserSession, string model, JObject data, List<JObject> actions)
        {
            Id = id;
            IsUserSession = isUserSession;
            Model = model;
            Data = data;
            Actions = actions;
            State = Open;
            Completions = new List<OwsCompletion>();
        }

        public string Id { get; }

        public string Url { get; set; }

        public bool IsUserSession { get; }

        /// <summary>
        /// The printer's model, or null for a user session.
        /// </summary>
        public string Model { get; }

        /// <summary>
        /// The session data as last sent (created with, put, reported with completions).
        /// </summary>
        public JObject Data { get; }

        /// <summary>
        /// The actions of the data file the session hands out, in order.
        /// </summary>
        public List<JObject> Actions { get; }

        /// <summary>
        /// The index of the next action to hand out.
        /// </summary>
        public int Next { get; set; }

        /// <summary>
        /// "open", or what the client set it to ("ended", "cancelled").
        /// </summary>
        public string State { get; set; }

        public List<OwsCompletion> Completions { get; }

        /// <summary>
        /// The action at the index as it is handed out: its address to report to, and "{session}"
        /// in its string parameters replaced by the session's address.
        /// </summary>
        public JObject HandOut(int index)
        {
            var action = (JObject)Actions[index].DeepClone();
            foreach (var value in action.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String))
            {
                value.Value = ((string)value.Value).Replace("{session}", Url);
            }
            action["resultUrl"] = $"{Url}/actions/{index}/result";
            return action;
        }
    }
}
