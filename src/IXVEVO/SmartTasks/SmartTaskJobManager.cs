/*
 * Drives a Smart Task job through the TenzingSwaggerClient. CreateSmartTaskJob builds the task
 * from a shortcut and asks the service for a job, and UploadSmartTaskJobPages sends each file as a
 * page. EndSmartTaskJob or CancelSmartTaskJob then closes the job and copies the returned state
 * onto the view model. Every call carries a bearer header built from the logon service's access
 * code. The job view model's Id routes pages and the end and cancel calls, so creation must come
 * first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.SmartTasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// Runs a Smart Task in the cloud: a job is made for the task's e-mail and repositories, takes
    /// the pages, and is ended (the cloud then sends and saves them) or cancelled.
    /// </summary>
    public class SmartTaskJobManager
    {
        private readonly TenzingSwaggerClient _client;
        private readonly string _version;
        private readonly ILogHelper _logger;

        public SmartTaskJobManager(TenzingSwaggerClient client, string version, ILogHelper logger)
        {
            _client = client;
            _version = version;
            _logger = logger;
        }

        /// <summary>
        /// Null when the service makes no job.
        /// </summary>
        public async Task<SmartTaskJobViewModel> CreateSmartTaskJob(ILogonService logonService, ShortcutViewModel shortcut, bool printed)
        {
            _logger?.LogEnter($"{shortcut} printed:{printed}");
            var destinations = shortcut.Destinations;
            var email = destinations.Email;
            // Each destination config is null when that destination is not selected, and an empty
            // BaseFileName becomes null. The shortcut's title names the job, the relative folder
            // and each repository folder.
            var task = new SmartTask
            {
                Version = _version,
                JobName = shortcut.Title,
                JobDescriptionId = shortcut.Uuid,
                FileName = string.IsNullOrEmpty(shortcut.BaseFileName) ? null : shortcut.BaseFileName,
                ClientFolderName = "IXVEVO Smart",
                RelativeFolderName = shortcut.Title,
                FileType = shortcut.DocumentHandling?.NonOcrOutputFileType,
                SmartTaskConfig = new SmartTaskConfig
                {
                    Email = !email.IsSelected ? null : new EmailConfig { Tos = new ObservableCollection<string>(email.Recipients), Subject = email.Subject, Message = email.Message },
                    Repositories = !destinations.SaveTo.IsSelected ? null : new ObservableCollection<RepositoryConfig>(destinations.SaveTo.SelectedDestinations.Select(t => new RepositoryConfig { Type = t, RelativeFolderName = shortcut.Title }))
                }
            };
            // A null Result means the service made no job, and null is returned.
            var resp = await _client.JobsAsync(Bearer(logonService), new SmartTaskJob { SmartTask = task, Printed = printed }).ConfigureAwait(false);
            var job = resp.Result == null ? null : new SmartTaskJobViewModel(resp.Result);
            _logger?.LogExit($"{job}");
            return job;
        }

        /// <summary>
        /// Sends each file as a page of the job; false when the service takes one not.
        /// </summary>
        public async Task<bool> UploadSmartTaskJobPages(ILogonService logonService, SmartTaskJobViewModel job, List<IHPFile> files)
        {
            // Files are sent one at a time in list order, and the first refusal stops the loop
            // with later files unsent. An empty list returns true.
            foreach (var file in files)
            {
                byte[] content;
                using (var stream = await file.OpenAsync(JStorageFileAccess.Read))
                using (var memory = new MemoryStream())
                {
                    await stream.CopyToAsync(memory);
                    // The whole file is read into memory before upload.
                    content = memory.ToArray();
                }
                var resp = await _client.JobPagesAsync(Bearer(logonService), job.Id, file.Name, content);
                // Only status 200 counts as the page being taken.
                if (resp.StatusCode != 200)
                {
                    _logger?.LogError($"{job}: page {file.Name} not taken, {resp.StatusCode}");
                    return false;
                }
            }
            return true;
        }

        public async Task EndSmartTaskJob(ILogonService logonService, SmartTaskJobViewModel job)
        {
            job.State = (await _client.JobEndAsync(Bearer(logonService), job.Id)).Result.State;
        }

        public async Task CancelSmartTaskJob(ILogonService logonService, SmartTaskJobViewModel job)
        {
            job.State = (await _client.JobCancelAsync(Bearer(logonService), job.Id)).Result.State;
        }

        private static string Bearer(ILogonService logonService)
        {
            // With a null logon service, the header is "Bearer " with nothing after it.
            return "Bearer " + logonService?.AccessCode;
        }
    }
}
