// Stand-in for the vendor's cloud printer service (IXVEVO.Jarvis.DeviceSvcs.HpConnected): printing through the cloud. A claimed
// printer's settings come from its stand-in printer; a file uploaded is kept in the signed-in user's cloud storage folder (in the
// app's storage folder, CloudStorage/<user>); rendering hands the file back, as the document to preview or print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.RemotePrintAC;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public partial class StandInConnectedService
    {
        private const string RenderJobScheme = "urn:render-job:";

        /// <summary>
        /// The file each render job rendered, by its number.
        /// </summary>
        private readonly Dictionary<int, string> _renderJobs = new Dictionary<int, string>();

        public Task<bool> SelectClaimedPrinterByUuid(ILogonService logonService, string uuid, string serialNumber, Action<IConnectedRemotePrinter> setPrinter)
        {
            var printer = string.IsNullOrEmpty(logonService?.AccessCode) ? null : ClaimedBy(logonService)
                .FirstOrDefault(p => string.Equals(p.Uuid, uuid, StringComparison.OrdinalIgnoreCase) || (!string.IsNullOrEmpty(serialNumber) && p.SerialNumber == serialNumber));
            if (printer != null)
            {
                setPrinter?.Invoke(new StandInRemotePrinter(printer));
            }
            return Task.FromResult(printer != null);
        }

        public Task<bool> UpdateDeviceSettings(ILogonService logonService, IConnectedRemotePrinter printer)
        {
            var standIn = Claimed(logonService, printer);
            if (standIn == null)
            {
                return Task.FromResult(false);
            }
            var capabilities = standIn.Capabilities();
            var media = capabilities.MediaSizesSupported.SelectMany(size => capabilities.MediaTypesSupported.Select(type => new MediaCombination { media_size_name = size, media_size_type = type, borderless_enabled = type.StartsWith("photographic") })).ToList();
            printer.claimedPrinterSettings = new ClaimedPrinterSettings
            {
                print_supported_settings = new PrintSupportedSettings
                {
                    input_bins = new InputBins
                    {
                        input_bin = capabilities.MediaSourcesSupported.Select(source => new InputBin
                        {
                            input_bin_name = source,
                            media_combinations = new MediaCombinations { media_combination = media },
                            plex_supported = new PlexSupported { plex = standIn.SidesSupported }
                        }).ToList()
                    },
                    color_options = new ColorOptions { color_supported = capabilities.ColorModesSupported },
                    copies_supported = capabilities.CopiesSupported,
                    document_format_supported = new DocumentFormatSupported { document_format = capabilities.DocFormatSupported },
                    print_qualities = new PrintQualities { print_quality = capabilities.PrintQualitiesSupported }
                },
                print_default_settings = new PrintDefaultSettings
                {
                    input_bins = new InputBins
                    {
                        input_bin_default = new InputBinDefault
                        {
                            default_media_combination = new MediaCombination { media_size_name = "na_letter_8.5x11in", media_size_type = "stationery" },
                            plex_default = "one-sided"
                        }
                    },
                    print_quality_default = "normal",
                    color_default = capabilities.ColorModesSupported[0],
                    copies_default = 1
                }
            };
            return Task.FromResult(true);
        }

        public Task<bool> UpdateDeviceDetailedStatus(ILogonService logonService, IConnectedRemotePrinter printer)
        {
            var standIn = Claimed(logonService, printer);
            if (standIn != null)
            {
                printer.claimedPrinterDetailedStatus = standIn.Online ? standIn.Status.ToString() : "Offline";
            }
            return Task.FromResult(standIn != null);
        }

        public async Task<IConnectedRemoteJob> UploadToStorage(ILogonService logonService, string printerId, string localFilePath)
        {
            if (string.IsNullOrEmpty(logonService?.AccessCode) || !File.Exists(localFilePath) || !ClaimedBy(logonService).Any(p => string.Equals(p.Uuid, printerId, StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }
            var folder = Path.Combine(_deviceManager.StorageFolder, "CloudStorage", logonService.EmailAddress, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var stored = Path.Combine(folder, Path.GetFileName(localFilePath));
            using (var source = File.OpenRead(localFilePath))
            using (var target = File.Create(stored))
            {
                await source.CopyToAsync(target);
            }
            return new ConnectedRemoteJob
            {
                LocalFilePath = localFilePath,
                DocumentName = Path.GetFileName(localFilePath),
                MimeType = MimeTypeOf(localFilePath),
                UploadLink = new Uri(stored).AbsoluteUri,
                StorageLink = new Uri(stored).AbsoluteUri,
                DownloadLink = new Uri(stored).AbsoluteUri
            };
        }

        public Task<IConnectedRemoteJob> CreateRenderJob(ILogonService logonService, IConnectedRemoteJob job, IConnectedRemotePrinter printer, Uri downloadLink, bool preview)
        {
            if (Claimed(logonService, printer) == null || !downloadLink.IsFile || !File.Exists(downloadLink.LocalPath))
            {
                job.Status = "ABORTED";
                return Task.FromResult(job);
            }
            var number = _renderJobs.Count + 1;
            _renderJobs[number] = downloadLink.LocalPath;
            job.JobLink = RenderJobScheme + number;
            job.Status = "SUBMITTED";
            return Task.FromResult(job);
        }

        public Task<IConnectedRemoteJob> GetRenderJobStatus(ILogonService logonService, IConnectedRemoteJob job, Uri jobLink)
        {
            var number = 0;
            var known = jobLink.AbsoluteUri.StartsWith(RenderJobScheme) && int.TryParse(jobLink.AbsoluteUri.Substring(RenderJobScheme.Length), out number) && _renderJobs.ContainsKey(number);
            if (!known || string.IsNullOrEmpty(logonService?.AccessCode))
            {
                job.Status = "ABORTED";
                job.ErrorCode = "SRA404";
                return Task.FromResult(job);
            }
            // Reports DONE on the first status call, with the source file itself as the rendered
            // result, whereas the real service's render job can still be in progress when polled.
            job.Status = "DONE";
            job.JobRetrievalLink = new Uri(_renderJobs[number]).AbsoluteUri;
            job.RenderToPdfLink = job.JobRetrievalLink;
            return Task.FromResult(job);
        }

        public async Task<IConnectedRemoteJob> DownloadRenderedJob(IConnectedRemoteJob job, IHPFile file)
        {
            var rendered = new Uri(job.JobRetrievalLink).LocalPath;
            using (var source = File.OpenRead(rendered))
            using (var target = File.Create(file.Path))
            {
                await source.CopyToAsync(target);
            }
            return job;
        }

        public IIppJobInfo UpdateJobInfoFromRemoteJob(IConnectedRemoteJob job, IIppJobInfo jobInfo)
        {
            if (job == null || jobInfo == null)
            {
                return jobInfo;
            }
            jobInfo.jobID = job.JobID > 0 ? job.JobID : jobInfo.jobID;
            jobInfo.DocumentUri = string.IsNullOrEmpty(job.JobRetrievalLink) ? job.DownloadLink : job.JobRetrievalLink;
            jobInfo.DocumentName = job.DocumentName;
            jobInfo.Copies = job.Copies;
            jobInfo.Media = job.Media;
            jobInfo.MediaSource = job.MediaSource;
            jobInfo.MediaType = job.MediaType;
            jobInfo.Sides = job.Sides;
            jobInfo.PrintColorMode = job.PrintColorMode;
            jobInfo.PrintQuality = (int)job.PrintQuality;
            jobInfo.OrientationRequested = job.OrientationRequested;
            jobInfo.PageRange = job.PageRange;
            jobInfo.IsBorderless = job.IsBorderless;
            return jobInfo;
        }

        private StandInPrinter Claimed(ILogonService logonService, IConnectedRemotePrinter printer)
        {
            return string.IsNullOrEmpty(logonService?.AccessCode) ? null : ClaimedBy(logonService).FirstOrDefault(p => p.Uuid == printer?.claimedPrinter);
        }

        private static string MimeTypeOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".pdf": return "application/pdf";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                default: return "application/octet-stream";
            }
        }
    }
}
