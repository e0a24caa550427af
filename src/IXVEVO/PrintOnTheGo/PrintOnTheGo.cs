/*
 * Sends a file to a remote printer through the connected service and IPP. SubmitJob checks its
 * inputs, finds the remote printer, and uploads the file to storage to get a remote job. It then
 * builds IPP job info, copies the print settings onto the remote job, and merges the remote job
 * into the job info. Last, it runs the IPP steps in order: status, validate, create, send, close.
 * The printer, remote job and file name are kept in instance fields and replaced on every submit.
 * Each outcome is reported once through the status callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using Newtonsoft.Json;

namespace IXVEVO.PrintOnTheGo
{
	public class PrintJobStatus
	{
		public JobStatus Status;
		public string Message;
		public int JobID;

		/// <summary>
		/// JobID -1 means no printer job id has been given.
		/// </summary>
		public PrintJobStatus()
		{
			Status = JobStatus.Unknown;
			Message = "";
			JobID = -1;
		}
	}

	public class PrintSettings
	{
		public string Media { get; set; }
		public string MediaType { get; set; }
		public string MediaSource {get ; set; }
		public string Sides {get; set;}
		public int OrientationRequested {get; set;}
		public uint PrintQuality {get;set;}
		public string PrintColorMode {get;set;} //color mode - "color" or "monochrome"
		public int Copies {get; set;}
		public string PageRange {get; set;} //"1-3,5,7" - print only specified pages 

		public string ModelName { get; set; }
	}

	public class PrintOnTheGo: IPrintOnTheGo
	{
		ILogHelper _logger;
		IDeviceManager _deviceManager;
		IHPFileSystem _fileSystem;
		IConnectedRemotePrinter RemotePrinter;
		IConnectedRemoteJob RemoteJob;
		String CurrentFileName;

		public PrintOnTheGo(IDeviceManager deviceManager, IHPFileSystem filesystem, ILogHelper logger)
		{
			_logger = logger;
			_deviceManager = deviceManager;
			_fileSystem = filesystem;
		}

		/// <summary>
		/// ddc must not be null, because its IsRemotePrinter flag is read before the call.
		/// </summary>
		public async Task<Boolean> GetPrinterReadyCapabilities(DeviceDataContract ddc, Action<List<IMediaCollection>> setMediaColReadyAttributes)
		{
			return await _deviceManager.DeviceOperationService.GetPrinterReadyCapabilities(ddc, setMediaColReadyAttributes, ddc.IsRemotePrinter);
		} 

		/// <summary>
		/// Copies the file into local storage first and then submits by path. If the copy yields
		/// "", the path overload's file check reports InvalidArgument.
		/// </summary>
		public async Task<Boolean> SubmitJob(DeviceDataContract ddc, IHPFile file, PrintSettings settings, Action<PrintJobStatus> statusCallback, CancellationToken token)
		{
			String filepath = await CopyFileToLocalState(file);
			return await SubmitJob(ddc, filepath, settings, statusCallback, token);
		}

		/// <summary>
		/// Files go into a "PrintDump" folder that is reused if it exists. A file with the same
		/// name is replaced, so printing the same file twice overwrites the earlier copy.
		/// </summary>
		async Task<String> CopyFileToLocalState(IHPFile file)
		{
			String filename = file.Name;
			var localState = await _fileSystem.GetLocalStorageFolderAsync();
			var printFolder = await localState.CreateFolderAsync("PrintDump", JStorageCreationCollisionOption.OpenIfExists);
			if (printFolder == null)
			    return "";

			var localStatefile = await printFolder.CreateFileAsync(filename, JStorageCreationCollisionOption.ReplaceExisting);
			await file.CopyAsync(localStatefile);
			return localStatefile.FullPath;
		}

		/// <summary>
		/// Returns true only after the printer has closed the job. Each earlier failure sends its
		/// own status and returns false.
		/// </summary>
		public async Task<Boolean> SubmitJob(DeviceDataContract ddc, String filePath, PrintSettings settings, Action<PrintJobStatus> statusCallback, CancellationToken token)
		{
			if(!await ValidateArguments(ddc, filePath, settings, statusCallback))
			{
				return false;
			}
				
			settings = ConvertSettingsToSierraSettings(settings);

			CurrentFileName = System.IO.Path.GetFileName(filePath);

			// The remote printer comes back through the callback. Both the callback value and the
			// returned bool must succeed before going on.
			Boolean ret = await _deviceManager.UpdateIsRemotePrinter(ddc, (value) => RemotePrinter = value);
			if (RemotePrinter == null || !ret)
			{
				statusCallback?.Invoke(new PrintJobStatus{ Status = JobStatus.InvalidDevice, Message = "unable to update remote status" });
				return false;
			}
			// The device contract is refreshed from the remote printer before the upload and the
			// job creation use it.
			_deviceManager.UpdateDdcFromRemotePrinter(ddc, RemotePrinter);
			RemoteJob  = await UploadToStorage(filePath);
			if(RemoteJob == null)
			{
				statusCallback?.Invoke(new PrintJobStatus{ Status = JobStatus.UploadFailed, Message = "unable to upload file" });
				return false;
			}
			IIppJobInfo jobInfo = await CreateJobInfo(ddc);
			if(jobInfo == null)
			{
				statusCallback?.Invoke(new PrintJobStatus{ Status = JobStatus.JobCreationFailed, Message = "unable to upload file" });
				return false;
			}
			// Settings go onto RemoteJob before RemoteJob is merged into jobInfo below.
			UpdateCurrentSettingsRemoteJob(RemoteJob, settings);
			jobInfo = await UpdateJobInfo(jobInfo, RemoteJob);
			ret = await SendPrint(ddc, jobInfo, RemoteJob);
			if (!ret)
			{
				statusCallback?.Invoke(new PrintJobStatus{ Status = JobStatus.SendPrintFailed, Message = "unable to send file for print" });
				return false;
			}
			// JobID is the printer job id that SendPrint copied onto RemoteJob.
			statusCallback?.Invoke(new PrintJobStatus{ Status = JobStatus.Success, Message = "send file for print", JobID = (ret ? RemoteJob.JobID : -1) });
			return true;
		}

		PrintSettings ConvertSettingsToSierraSettings(PrintSettings settings)
		{
			return settings;
		}

		/// <summary>
		/// Checks run in a fixed order and only the first failure is reported. A missing file is
		/// reported even when ddc is null.
		/// </summary>
		async Task<Boolean> ValidateArguments(DeviceDataContract ddc, String localFilePath, PrintSettings settings, Action<PrintJobStatus> statusCallback)
		{
			if (String.IsNullOrEmpty(localFilePath) || !System.IO.File.Exists(localFilePath))
			{
				statusCallback?.Invoke(new PrintJobStatus{ Status = JobStatus.InvalidArgument, Message = "filepath missing "+localFilePath });
				return false;
			}
			if (ddc == null || settings == null)
			{
				statusCallback?.Invoke(new PrintJobStatus{ Status = JobStatus.InvalidArgument, Message = "device or settings is null" });
				return false;
			}
			if (!ddc.IsRemotePrinter)
			{
				statusCallback?.Invoke(new PrintJobStatus{ Status = JobStatus.InvalidDevice, Message = ddc.DisplayName + " is not a remote printer" });
				return false;
			}

			// With no logon service instance the user counts as not logged in.
			bool loggedIn = false;
			if (LogonServiceActive.Instance != null)
			{
				loggedIn = await LogonServiceActive.Instance.IsUserLoggedIn();
			}
			if (!loggedIn)
			{
				statusCallback?.Invoke(new PrintJobStatus{ Status = JobStatus.InvalidUser, Message = "User not logged in" });
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null when no remote printer or logon service is available, or when the upload
		/// returns nothing.
		/// </summary>
		async Task<IConnectedRemoteJob> UploadToStorage(String localFilePath)
		{
    		// Logs "" instead of null when no path is given.
    		_logger?.LogEnter(localFilePath ?? "");
			IConnectedRemoteJob ret = null;
			if (RemotePrinter != null && LogonServiceActive.Instance != null){
				ret = await _deviceManager.ConnectedService.UploadToStorage(LogonServiceActive.Instance, RemotePrinter.claimedPrinterInfo?.printer_id, localFilePath);
			}

    		_logger?.LogExit("ret UploadToStorage: " + ret?.DownloadLink);
			// Fills only the empty fields from the claimed printer. For example, a job with no
			// RemoteIppResourcePath gets the printer's LinkIppEndpoint, while a job that already
			// has a value keeps it.
			if (ret != null)
			{
				if (String.IsNullOrEmpty(ret.RemoteIppResourcePath))
				{
					ret.RemoteIppResourcePath = RemotePrinter.LinkIppEndpoint;
				}
				if (String.IsNullOrEmpty(ret.PrinterUuid))
				{
					ret.PrinterUuid = RemotePrinter.claimedPrinterInfo?.printer_uuid;
				}
				if (String.IsNullOrEmpty(ret.PrinterMakeModel))
				{
					ret.PrinterMakeModel = RemotePrinter.claimedPrinterInfo?.make_and_model;
				}
			}

			return ret;
		}

		/// <summary>
		/// When settings is null, the text fields become null and PrintQuality,
		/// OrientationRequested and Copies fall back to 1.
		/// </summary>
		void UpdateCurrentSettingsRemoteJob(IConnectedRemoteJob remoteJob, PrintSettings settings)
		{
			if(remoteJob != null)
			{
				remoteJob.Media = settings?.Media;
				remoteJob.MediaSource = settings?.MediaSource;
				remoteJob.MediaType = settings?.MediaType;
				remoteJob.PrintQuality = settings?.PrintQuality ?? 1;
				remoteJob.OrientationRequested = settings?.OrientationRequested ?? 1;
				remoteJob.PrintColorMode = settings?.PrintColorMode;
				remoteJob.Sides = settings?.Sides;
				remoteJob.Copies = settings?.Copies ?? 1;
				remoteJob.PageRange = settings?.PageRange;
			}
		}



		public Task<IIppJobInfo> CreateJobInfo(DeviceDataContract ddc)
		{
			return _deviceManager.DeviceOperationService.CreateJobInfo(ddc, ddc.IsRemotePrinter);
		}

		/// <summary>
		/// The retrieval link is applied both before and after the connected-service merge, so a
		/// non-empty link is what the job info ends up with.
		/// </summary>
		async Task<IIppJobInfo> UpdateJobInfo(IIppJobInfo jobInfo, IConnectedRemoteJob remoteJob)
		{
			if (remoteJob != null)
			{
				_logger?.LogInfo(LogLevel.Debug, "RemoteJob Success");
				if (!String.IsNullOrEmpty(remoteJob.JobRetrievalLink))
				{
					jobInfo.DocumentUri = remoteJob.JobRetrievalLink;
				}
			}
			_logger?.LogInfo(LogLevel.Debug, "Update job info from remote job");
			jobInfo = _deviceManager.ConnectedService.UpdateJobInfoFromRemoteJob(remoteJob, jobInfo);
			if (!String.IsNullOrEmpty(remoteJob?.JobRetrievalLink))
			{
				jobInfo.DocumentUri = remoteJob?.JobRetrievalLink;
			}
			// PCL is always set as the document MIME type, whatever the source file was.
			jobInfo.DocFormat = "application/vnd.hp-PCL";
			jobInfo.PrintJobRetrieval = remoteJob?.JobLink;
			// Reset to -1 so SendPrint can tell whether CreateJob assigned a real job id.
			jobInfo.jobID = -1;
			return jobInfo;
		}

		/// <summary>
		/// Each IPP step runs only if the one before it succeeded. Any failure logs an error and
		/// returns false.
		/// </summary>
		public async Task<Boolean> SendPrint(DeviceDataContract ddc, IIppJobInfo jobInfo, IConnectedRemoteJob remoteJob)
		{
			Boolean ret;
			ret = await _deviceManager.DeviceOperationService.GetIppStatus(ddc, true);
			if (ret){
				_logger?.LogInfo(LogLevel.Debug, "Got Ipp Status");
				
				// Reset after the status check so that only a successful CloseJob turns the result
				// to true.
				ret = false;
				if  (await _deviceManager.DeviceOperationService.ValidateJob(ddc, jobInfo, true)) {

					_logger?.LogInfo(LogLevel.Debug, "Job validated.");
					jobInfo = await _deviceManager.DeviceOperationService.CreateJob(ddc, jobInfo, true);
					if (jobInfo.jobID != -1) {
						_logger?.LogInfo(LogLevel.Debug, "Got job info");
						
						// The remote job takes its ids and links from the created job before
						// sending. If SendJob or CloseJob fails, these values stay set.
						remoteJob.JobID = jobInfo.jobID;
						// The job name is a fixed prefix followed by the document name.
						remoteJob.JobName = "HpSmart-" + jobInfo.DocumentName;
						remoteJob.JobUriLink = jobInfo.jobUri;
						remoteJob.JobLink = jobInfo.PrintJobRetrieval;
						remoteJob.DownloadLink = jobInfo.DocumentUri;
						remoteJob.DocumentName = jobInfo.DocumentName;
						if (await _deviceManager.DeviceOperationService.SendJob(ddc, jobInfo, true))
						{
							_logger?.LogInfo(LogLevel.Debug, "Send job Done");
							
							if (await _deviceManager.DeviceOperationService.CloseJob(ddc, jobInfo, true))
							{
								ret = true;
								_logger?.LogInfo(LogLevel.Debug, "Sent job sucess");
								
							}
							else
							{
								ret = false;
								_logger?.LogError("didnt close job");
							}
						}
						else
						{
							ret = false;
							_logger?.LogError("send print job failed");
						}
					}
					else
					{
						ret = false;
						_logger?.LogError("no job id from create job");
					}
				}
				else
				{
					ret = false;
					_logger?.LogError("validate job failed");
				}
			}
			return ret;

		}
	}
}
