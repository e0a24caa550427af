// Stand-in for the vendor's session web service client (swagger): the printers the user's Smart Tasks are
// synced to, one session a printer, kept in StandInSmartTasksCloud.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Http;

namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// Answers each call from the signed-in user's data in StandInSmartTasksCloud and sends no
    /// request, unlike a generated swagger client, which calls the service at BaseUrl; Client,
    /// BaseUrl and Timeout are stored here but never read.
    /// </summary>
    public class SessionsSwaggerClient
    {
        public SessionsSwaggerClient(IHttpProvider httpProvider)
        {
            Client = httpProvider;
        }

        public IHttpProvider Client { get; }

        public string BaseUrl { get; set; }

        public TimeSpan Timeout { get; set; }

        public Task<SwaggerResponse<List<Session>>> SessionsAsync(string authorization)
        {
            return Task.FromResult(new SwaggerResponse<List<Session>>(200, StandInSmartTasksCloud.Read(authorization, user => user.Sessions.ToList())));
        }

        /// <summary>
        /// Keeps the session for its printer (201), or gives the one the printer has (200).
        /// </summary>
        public Task<SwaggerResponse<Session>> CreateSessionAsync(string authorization, Session session)
        {
            var status = 200;
            Session kept = null;
            StandInSmartTasksCloud.Update(authorization, user =>
            {
                kept = user.Sessions.FirstOrDefault(s => s.DeviceId == session.DeviceId);
                if (kept == null)
                {
                    status = 201;
                    kept = new Session { Id = Guid.NewGuid().ToString("N"), DeviceId = session.DeviceId, ModelName = session.ModelName };
                    user.Sessions.Add(kept);
                }
            });
            return Task.FromResult(new SwaggerResponse<Session>(status, kept));
        }

        public Task<SwaggerResponse<object>> DeleteSessionAsync(string authorization, string sessionId)
        {
            StandInSmartTasksCloud.Update(authorization, user =>
            {
                if (user.Sessions.RemoveAll(s => s.Id == sessionId) == 0)
                {
                    throw new ApiException("Not found", 404);
                }
            });
            return Task.FromResult(new SwaggerResponse<object>(200, null));
        }
    }
}
