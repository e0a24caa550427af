// Stand-in for the vendor's Smart Tasks web service client (Tenzing, swagger): the repositories of
// CloudServices.json, authorized per user once the user signs in at the sign-in page the authorization
// names; and Smart Task jobs, which take pages and, when ended, deliver them: an e-mail to each recipient,
// a file to each repository (recorded in the job's Delivered). Kept in StandInSmartTasksCloud.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Http;
using Newtonsoft.Json.Linq;

namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// Answers each call in-process from StandInSmartTasksCloud and the CloudServices.json
    /// catalogue, and sends no request, unlike a generated swagger client, which sends each call to
    /// the service at BaseUrl through Client within Timeout; here BaseUrl only builds a new
    /// authorization's sign-in address, and Client and Timeout are never read.
    /// </summary>
    public class TenzingSwaggerClient
    {
        public TenzingSwaggerClient(IHttpProvider httpProvider)
        {
            Client = httpProvider;
        }

        public IHttpProvider Client { get; }

        public string BaseUrl { get; set; }

        public TimeSpan Timeout { get; set; }

        public Task<SwaggerResponse<Capabilities>> CapabilitiesAsync(string authorization)
        {
            var repositories = StandInSmartTasksCloud.Read(authorization, user => StandInSmartTasksCloud.Catalogue["repositories"].Select(r => new SupportedRepositoryCapability
            {
                Type = (string)r["type"],
                IsAuthorized = user.Authorizations.Any(a => a.DestinationType == (string)r["type"] && a.IsAuthorized),
                SubFoldersSupported = (bool)r["subFoldersSupported"],
                SupportedInputFileTypes = r["inputFileTypes"].Values<string>().ToList()
            }).ToList());
            return Task.FromResult(new SwaggerResponse<Capabilities>(200, new Capabilities { SupportedConfig = new SupportedConfig { Repositories = repositories } }));
        }

        /// <summary>
        /// The user's authorization of the repository (200), or a new one to sign in for (201).
        /// </summary>
        public Task<SwaggerResponse<AuthorizationResponse>> AuthorizationsAsync(string authorization, AuthorizationRequest request)
        {
            if (!StandInSmartTasksCloud.Catalogue["repositories"].Any(r => (string)r["type"] == request.DestinationType))
            {
                throw new ApiException("Unknown repository " + request.DestinationType, 400);
            }
            var status = 200;
            AuthorizationResponse found = null;
            StandInSmartTasksCloud.Update(authorization, user =>
            {
                found = user.Authorizations.FirstOrDefault(a => a.DestinationType == request.DestinationType && !request.ChangeSigninUser);
                if (found == null)
                {
                    status = 201;
                    var id = Guid.NewGuid().ToString("N");
                    found = new AuthorizationResponse { AuthorizationId = id, DestinationType = request.DestinationType, SigninURL = $"{BaseUrl}/authorizations/{id}/signin?redirect_uri={Uri.EscapeDataString(request.RedirectURI ?? string.Empty)}" };
                    user.Authorizations.Add(found);
                }
            });
            return Task.FromResult(new SwaggerResponse<AuthorizationResponse>(status, Copy(found)));
        }

        public Task<SwaggerResponse<AuthorizationResponse>> Authorizations2Async(string authorizationId, string authorization)
        {
            var found = StandInSmartTasksCloud.Read(authorization, user => user.Authorizations.FirstOrDefault(a => a.AuthorizationId == authorizationId))
                ?? throw new ApiException("Not found", 404);
            return Task.FromResult(new SwaggerResponse<AuthorizationResponse>(200, Copy(found)));
        }

        /// <summary>
        /// Starts a job for the task; a task with nothing for the cloud to do (no e-mail, no
        /// repository) is complete at once.
        /// </summary>
        public Task<SwaggerResponse<SmartTaskJob>> JobsAsync(string authorization, SmartTaskJob job)
        {
            var config = job.SmartTask?.SmartTaskConfig;
            job.Id = Guid.NewGuid().ToString("N");
            job.State = (config?.Email == null && !(config?.Repositories?.Count > 0) ? StateCode.Completed : StateCode.Created).ToString();
            StandInSmartTasksCloud.Update(authorization, user => user.Jobs.Add(job));
            return Task.FromResult(new SwaggerResponse<SmartTaskJob>(201, job));
        }

        public Task<SwaggerResponse<SmartTaskJob>> JobPagesAsync(string authorization, string jobId, string fileName, byte[] content)
        {
            return Task.FromResult(Change(authorization, jobId, job =>
            {
                if (content == null || content.Length == 0)
                {
                    throw new ApiException("Empty page " + fileName, 400);
                }
                job.Pages.Add(fileName);
            }));
        }

        /// <summary>
        /// Ends a job that has pages: sends them by e-mail and saves them to the repositories (which
        /// the user must have authorized).
        /// </summary>
        public Task<SwaggerResponse<SmartTaskJob>> JobEndAsync(string authorization, string jobId)
        {
            return Task.FromResult(Change(authorization, jobId, job =>
            {
                var task = job.SmartTask;
                var config = task.SmartTaskConfig;
                if (job.Pages.Count == 0)
                {
                    throw new ApiException("The job has no pages", 400);
                }
                var unauthorized = config.Repositories?.FirstOrDefault(r => !StandInSmartTasksCloud.Read(authorization, user => user.Authorizations.Any(a => a.DestinationType == r.Type && a.IsAuthorized)));
                if (unauthorized != null)
                {
                    throw new ApiException(unauthorized.Type + " is not authorized", 403);
                }
                var attachments = string.Join(", ", job.Pages.Select(p => FileName(task, p)));
                foreach (var to in config.Email?.Tos ?? Enumerable.Empty<string>())
                {
                    job.Delivered.Add($"e-mail to {to}: \"{config.Email.Subject}\" with {attachments}");
                }
                foreach (var repository in config.Repositories ?? Enumerable.Empty<RepositoryConfig>())
                {
                    job.Delivered.AddRange(job.Pages.Select(p => $"{repository.Type}: {task.ClientFolderName}/{repository.RelativeFolderName}/{FileName(task, p)}"));
                }
                job.State = StateCode.Completed.ToString();
            }));
        }

        public Task<SwaggerResponse<SmartTaskJob>> JobCancelAsync(string authorization, string jobId)
        {
            return Task.FromResult(Change(authorization, jobId, job => job.State = StateCode.Canceled.ToString()));
        }

        private static SwaggerResponse<SmartTaskJob> Change(string authorization, string jobId, Action<SmartTaskJob> change)
        {
            SmartTaskJob found = null;
            StandInSmartTasksCloud.Update(authorization, user =>
            {
                found = user.Jobs.FirstOrDefault(j => j.Id == jobId) ?? throw new ApiException("Not found", 404);
                if (found.State != StateCode.Created.ToString())
                {
                    throw new ApiException($"The job is {found.State}", 409);
                }
                change(found);
            });
            return new SwaggerResponse<SmartTaskJob>(200, found);
        }

        /// <summary>
        /// The page's name, under the task's file name where it has one, in the task's file type.
        /// </summary>
        private static string FileName(SmartTask task, string page)
        {
            var type = (task.FileType ?? SmartTaskFileType.PDF).ToString().ToLowerInvariant();
            return System.IO.Path.ChangeExtension(string.IsNullOrEmpty(task.FileName) ? page : task.FileName, type);
        }

        private static AuthorizationResponse Copy(AuthorizationResponse authorization)
        {
            return JObject.FromObject(authorization).ToObject<AuthorizationResponse>();
        }
    }
}
