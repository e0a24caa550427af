// Stand-in for the vendor's consent service (Alpaca) and its client (IXVEVO.AlpacaService), in-process: it issues
// access tokens for client credentials, keeps the consents it is sent (from every client, while the program runs),
// answers consent searches from them, and answers a purpose's statements from the catalogue AlpacaPurposes.json
// beside the program, where each purpose names its statements by version and locale and the lowest statement
// version a consent must have been given to (MinVersion). A request without an issued token is refused (401),
// a malformed one too (400), as is a purpose or version the catalogue lacks (404).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Http;
using Newtonsoft.Json.Linq;

namespace IXVEVO.AlpacaService
{
    public class AlpacaSwaggerClient
    {
        private static readonly Dictionary<string, string> IssuedTokens = new Dictionary<string, string>();
        private static readonly List<Consents> Kept = new List<Consents>();
        private static readonly Lazy<JArray> Catalogue = new Lazy<JArray>(() => JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "AlpacaPurposes.json"))));

        public AlpacaSwaggerClient(IHttpProvider client)
        {
            Client = client;
        }

        public IHttpProvider Client { get; }

        public string BaseUrl { get; set; }

        public TimeSpan Timeout { get; set; }

        public Task<SwaggerResponse<TokenResponse>> CreateTokenAsync(string authorization, string grantType, Scope scope)
        {
            var credentials = authorization != null && authorization.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':') : new string[0];
            if (grantType != "client_credentials" || credentials.Length != 2 || credentials.Any(string.IsNullOrEmpty))
            {
                throw new ApiException("The client credentials are missing", 401);
            }
            var token = Guid.NewGuid().ToString("N");
            lock (IssuedTokens)
            {
                IssuedTokens[token] = credentials[0];
            }
            return Task.FromResult(new SwaggerResponse<TokenResponse>(200, new TokenResponse { Access_token = token }));
        }

        public Task<SwaggerResponse<ICollection<Consents>>> AddConsentsAsync(string authorization, Consents consent, string transactionId)
        {
            var clientId = ClientOf(authorization);
            if (string.IsNullOrEmpty(consent?.DataSubject?.DeviceId) || string.IsNullOrEmpty(consent.Verbiage?.Version))
            {
                throw new ApiException("A consent needs its device and statement version", 400);
            }
            StatementsOf(consent.PurposeId);
            var kept = new Consents { ClientId = clientId, Action = consent.Action, PurposeId = consent.PurposeId, DataSubject = consent.DataSubject, Verbiage = consent.Verbiage };
            lock (Kept)
            {
                Kept.Add(kept);
            }
            return Task.FromResult(new SwaggerResponse<ICollection<Consents>>(200, new List<Consents> { kept }));
        }

        public Task<SwaggerResponse<SearchResponse>> SearchConsentsAsync(string authorization, Search search, string transactionId)
        {
            ClientOf(authorization);
            var filter = (search.Filter ?? string.Empty).Split(' ', 3);
            if (filter.Length != 3 || filter[0] != "deviceId" || filter[1] != "eq")
            {
                throw new ApiException("The filter reads deviceId eq <id>", 400);
            }
            List<Consents> found;
            lock (Kept)
            {
                found = Kept.Where(c => c.DataSubject.DeviceId == filter[2])
                    .GroupBy(c => c.PurposeId)
                    .SelectMany(g => search.Latest || search.Active == SearchActive.True ? g.Skip(g.Count() - 1) : g)
                    .Where(c => c.Action.ToString() == search.Action.ToString())
                    .ToList();
            }
            return Task.FromResult(new SwaggerResponse<SearchResponse>(200, new SearchResponse { Records = found }));
        }

        /// <summary>
        /// The purpose's statements in the locale (else in English), in the catalogue's order (oldest version
        /// first); only the one of the version asked for where one is asked for.
        /// </summary>
        public Task<SwaggerResponse<PurposeIdResponse>> GetPurposesAsync(string purposeId, string authorization, string locale, string version, string country, string transactionId)
        {
            ClientOf(authorization);
            var purpose = StatementsOf(purposeId);
            var statements = ((JArray)purpose["statements"]).Where(s => (string)s["locale"] == locale).ToList();
            if (statements.Count == 0)
            {
                statements = ((JArray)purpose["statements"]).Where(s => (string)s["locale"] == "en").ToList();
            }
            statements = statements.Where(s => string.IsNullOrEmpty(version) || (string)s["version"] == version).ToList();
            if (statements.Count == 0)
            {
                throw new ApiException($"No statement {version} of {purposeId}", 404);
            }
            var records = statements.Select(s => new Purpose
            {
                PurposeId = purposeId,
                Verbiage = new Verbiage { Locale = (string)s["locale"], Version = (string)s["version"], MinVersion = (string)purpose["minVersion"], Statement = (string)s["statement"] }
            });
            return Task.FromResult(new SwaggerResponse<PurposeIdResponse>(200, new PurposeIdResponse { Records = records.ToList() }));
        }

        private static string ClientOf(string authorization)
        {
            lock (IssuedTokens)
            {
                if (authorization == null || !authorization.StartsWith("Bearer ") || !IssuedTokens.TryGetValue(authorization.Substring(7), out var clientId))
                {
                    throw new ApiException("The access token is not one the service issued", 401);
                }
                return clientId;
            }
        }

        private static JToken StatementsOf(string purposeId)
        {
            var purpose = Catalogue.Value.FirstOrDefault(p => (string)p["purposeId"] == purposeId);
            if (purpose == null)
            {
                throw new ApiException("No purpose " + purposeId, 404);
            }
            return purpose;
        }
    }
}
