/*
 * Loads stored LEDM product-status text for the selected device from app-local storage and
 * converts it into an alert table. CreateLEDMDataFromFile builds a relative path under a model and
 * serial folder, creating those folders when absent. It reads the file as text, parses it with
 * CreateLEDMDataFromString, and hands the result to the device operation service, whose callback
 * supplies the table. A missing or unsuitable selected device, or a file that is unreadable or
 * empty, yields null.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.DevSettings;

namespace IXVEVO.ActionCenterVm.DataStructures
{
	/// <summary>
	/// LEDM utils.
	/// </summary>
	public partial class LEDMUtils
	{
		/// <summary>
		/// Builds a relative path such as "ModelX/SN1" when both parts are set, or "ModelX" when
		/// only the model is set, using the platform separator. Without a model, the path is empty.
		/// When the path is reported NotFound, the model folder and then the serial folder are
		/// created, and OpenIfExists reuses any that already exist.
		/// </summary>
		static async Task<string> CreateFolder(IHPFileSystem fileSystem, string modelName, string serialNumber)
		{
			var localFolder = await fileSystem.GetLocalStorageFolderAsync();
			string folderPath = string.Empty;
			if (!string.IsNullOrEmpty(modelName) && !string.IsNullOrEmpty(serialNumber))
			{
				folderPath = System.IO.Path.Combine(modelName, serialNumber);
			}
			else if (!string.IsNullOrEmpty(modelName))
			{
				folderPath = modelName;
			}

			if (await localFolder.CheckExistsAsync(folderPath) == JStorageExistenceCheckResult.NotFound)
			{
				var modelFolder = await localFolder.CreateFolderAsync(modelName, JStorageCreationCollisionOption.OpenIfExists);
				await modelFolder.CreateFolderAsync(serialNumber, JStorageCreationCollisionOption.OpenIfExists);
			}

			return folderPath;
		}

		/// <summary>
		/// Returns a path relative to the local storage folder unless bFullPath is true, in which
		/// case the folder's FullPath is put in front.
		/// </summary>
		static async Task<string> GetDataFileFullPathName(IHPFileSystem fileSystem, string modelName, string serialNumber, string baseFileName, bool bFullPath = false)
		{
			var joinedPath = await CreateFolder(fileSystem, modelName, serialNumber);
			var fileName = System.IO.Path.Combine(joinedPath, baseFileName);
			if (bFullPath)
			{
				var locFolder = await fileSystem.GetLocalStorageFolderAsync();
				fileName = System.IO.Path.Combine(locFolder.FullPath, fileName);
			}
			return fileName;
		}

		/// <summary>
		/// Two try blocks let the log tell a failure to locate or open the file from a failure
		/// while reading it. Either failure returns an empty string rather than throwing, and
		/// logging is skipped when no logger is given.
		/// </summary>
		static async Task<string> ReadLEDMDataFromFile(IHPFileSystem fileSystem, string fileName, ILogHelper logger = null)
		{
			string result = string.Empty;
			try
			{
				var localFolder = await fileSystem.GetLocalStorageFolderAsync();
				var file = await localFolder.GetFileAsync(fileName);
				var stream = await file.OpenAsync(JStorageFileAccess.Read);
				try
				{
					using (var reader = new System.IO.StreamReader(stream))
					{
						result = await reader.ReadToEndAsync();
					}
				}
				catch (Exception el)
				{
					logger?.LogException("reading file", el);
				}
			}
			catch (Exception eo)
			{
				logger?.LogException("opening file", eo);
			}
			return result;
		}

		/// <summary>
		/// Creates the LEDM alerts.
		/// </summary>
		/// <returns>The LEDM alerts.</returns>
		public static async Task<IXVEVO.Jarvis.DeviceSvcs.Definitions.ProductAlertTable> CreateLEDMDataFromFile(IDeviceManager deviceManager, IHPFileSystem fileSystem, string fileName, ILogHelper logger = null)
		{
			ProductAlertTable alertResult = null;
			if (deviceManager != null)
			{
				if (deviceManager.SelectedItem is SmartAppDeviceDataContract ddc)
				{
					// A relative path is requested because ReadLEDMDataFromFile resolves the name
					// against the local storage folder itself.
					var locFolderPath = await GetDataFileFullPathName(fileSystem, ddc.ModelName, ddc.SerialNumber, fileName, false);

					var ledmDataString = await ReadLEDMDataFromFile(fileSystem, locFolderPath, logger);
					if (!string.IsNullOrEmpty(ledmDataString))
					{
						var ledmDataDynamic = CreateLEDMDataFromString(ledmDataString);
						// The table arrives only through the last callback, and the status
						// callback is ignored. If that callback has not run by the time the await
						// completes, alertResult stays null.
						await deviceManager.DeviceOperationService.ConvertLEDMProductStatusDyn(ddc,
																				   ledmDataDynamic,
																				   productStatus => { },
																				   newAlertTable => alertResult = newAlertTable);
					}
				}
			}
			return alertResult;
		}
	}
}
