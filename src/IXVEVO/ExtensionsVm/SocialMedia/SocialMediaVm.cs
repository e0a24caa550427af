/*
 * Runs a picking session in which the user chooses photos or documents from the local disk or from
 * a signed-in cloud service. Initialize must come first: it checks that the previous session's
 * results were drained, sets the save path and recents file, and builds the source list for the
 * context. SetSelectedSource picks the source whose CloudApi the folder, item, download and logout
 * calls use, and Authenticate stores a signed-in API back into that source's list entry. Selected
 * paths and the cancel flag are shared state that the caller reads once through the GetAndClear
 * and GetAndReset methods. HandlePrint copies local files into the save folder, records them in a
 * recents store capped at fifteen entries, and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.ExtensionViewModels.CommonUi;
using HPCloudPhotos.PCL;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.SocialMedia
{
	public class SocialMediaVm : BindableBase, ISocialMediaVm
	{
		//the application must set these outside in the platform speciic callers class.
		private static IResourceInstance _pickerResources;
		
		private SocialMediaContext _context;
		private IShellTitleBar _navService;
		private readonly IAppStorage _appStorage;
		private readonly IConnectionHelper _connectionHelper;
		private readonly ILogHelper _logHelper;
		/// <summary>
		/// When the recents list exceeds this cap, the extra entries are removed and their files
		/// are deleted.
		/// </summary>
		private const int _maxRecents = 15;
		private string _savePath;
		/// <summary>
		/// A relative path made from the last segment of the save path, used as the key for the
		/// recents store.
		/// </summary>
		private string _xmlFile;
		private SocialMediaData _selectedSource;
		private List<string> _selectedPhotos;
		private List<string> _selectedDocuments;
		private bool _filePickerCancelled;
		private BindableCommand _cancelCommand;
		private BindableCommand _deleteRecentsCommand;
		private bool _waitingForData;
		private bool _enablePrintButton;
		private bool _displayNoInternet;
		public CloudContent SelectedCloudItem { get; private set; }

		public BindableCommand CancelCommand
		{
			// The command is created on first access and reused after that.
			get { return _cancelCommand ?? (_cancelCommand = new BindableCommand(Cancel)); }
		}

		public BindableCommand DeleteRecentsCommand
		{
			get { return _deleteRecentsCommand ?? (_deleteRecentsCommand = new BindableCommand(DeleteRecents)); }
		}

		public bool WaitingForData
		{
			get { return _waitingForData; }
			set { SetProperty(ref _waitingForData, value); }
		}

		public bool EnablePrintButton
		{
			get { return _enablePrintButton; }
			set { SetProperty(ref _enablePrintButton, value); }
		}

		/// <summary>
		/// False when the selected source has no cloud API, as with OnMyMac.
		/// </summary>
		public bool HasMoreItems
		{
			get {
				var cloudApi = GetCloudApi();
				return cloudApi != null ? cloudApi.MoreItems : false;
			}
		}

		public bool DisplayNoInternet
		{
			get { return _displayNoInternet; }
			set { SetProperty(ref _displayNoInternet, value); }
		}
		    
		#region Observable Collections
		public ObservableCollection<SocialMediaData> SocialMediaList { get; private set; }
		public ObservableCollection<CloudContent> RecentList { get; private set; }
		public ObservableCollection<CloudContent> FolderList { get; private set; }
		public ObservableCollection<CloudContent> ItemList { get; private set; }
		#endregion

		public SocialMediaVm(IAppStorage appStorage, IConnectionHelper connectionHelper, ILogHelper logHelper)
		{
			_appStorage = appStorage;
			_connectionHelper = connectionHelper;
			_logHelper = logHelper;

			// _pickerResources can be set outside to simplify testing
			if (_pickerResources == null)
			{
				// The field is static, so the first instance that finds it null fills it and every
				// later instance shares it. A value set beforehand is kept.
				_pickerResources = ResourceModule.GetRegisteredInstance(ResourceModuleId.FilePicker);
			}

			_selectedPhotos = new List<string>();
			_selectedDocuments = new List<string>();

			SocialMediaList = new ObservableCollection<SocialMediaData>();
			RecentList = new ObservableCollection<CloudContent>();
			FolderList = new ObservableCollection<CloudContent>();
			ItemList = new ObservableCollection<CloudContent>();
		}

		//nav service and uri taken out of constructor because we can only get it from a view, 
		//and is supposed to be UI agnostic; and for conveinence.

		//with how different the logic can be, instead of a bunch of X Initialize function overloads,
		//we could consider to have subclassed VMs if logic is too different. ex: SocialMediaVmOne, SocialMediaVmTwo
		public void Initialize(SocialMediaContext context, IShellTitleBar navService, string savePath)
		{
			//we do not support concurrent use of SocialMediaVm
			if (_selectedPhotos.Count > 0)
				throw new Exception("SelectedPhotos collection was not cleared the last time the FilePicker was used.");
			// Together with the checks around it, this throws when the previous session's results
			// were not taken through the GetAndClear and GetAndReset methods or ResetEverything,
			// so leftovers cannot slip into a new session.
			if (_selectedDocuments.Count > 0)
				throw new Exception("SelectedDocuments collection was not cleared the last time the FilePicker was used.");
			if (_filePickerCancelled)
				throw new Exception("FilePickerCancelled was not reset the last time the FilePicker was used.");

			//reset our state for this picking session
			_context = context;
			_navService = navService;
			_savePath = savePath;
			// For example, "/cache/picker" gives "picker" and an _xmlFile of
			// "picker/RecentPhotos.xml". A path with no "/" has LastIndexOf at -1, so the whole
			// string is used.
			var uniqueAppFolder = savePath.Substring(savePath.LastIndexOf(@"/") + 1);
			_xmlFile = Path.Combine(uniqueAppFolder, "RecentPhotos.xml");
			ResetEverything();

			//populate lists
			SocialMediaList.Clear();
			RecentList.Clear();
			FolderList.Clear();
			ItemList.Clear();

			//At this point, this specific cloud module can differ between PDF and Scan as rules dictate
			SocialMediaList.Add(new SocialMediaData(SocialMediaItem.OnMyMac, _pickerResources.GetString("OnMyMac_Source")));
			// OnMyMac is always first. The Scan context adds only Google Photos, and every other
			// context adds Google Drive and Dropbox.
			if (_context == SocialMediaContext.Scan)
			{
				SocialMediaList.Add(new SocialMediaData(SocialMediaItem.GooglePhotos, _pickerResources.GetString("GooglePhotos_Source")));
			}
			else
			{
				SocialMediaList.Add(new SocialMediaData(SocialMediaItem.GoogleDrive, "Google Drive"));
				SocialMediaList.Add(new SocialMediaData(SocialMediaItem.Dropbox, "Dropbox"));
			}

			OnPropertyChanged(nameof(SocialMediaList));
		}

		//Reset state for this picking session
		public void ResetEverything()
		{
			_selectedPhotos.Clear();
			_selectedDocuments.Clear();
			_filePickerCancelled = false;
		}

		/// <summary>
		/// Entries are appended, including duplicates, and stay until GetAndClearSelectedPhotos or
		/// ResetEverything runs.
		/// </summary>
		public void AddedSelectedPhotos(List<string> photos)
		{
			foreach (var item in photos)
			{
				_selectedPhotos.Add(item);
			}
		}

		public void AddedSelectedDocuments(List<string> documents)
		{
			foreach (var item in documents)
			{
				_selectedDocuments.Add(item);
			}
		}
        
		public void SetCancelledFlag(bool cancelled)
		{
			_filePickerCancelled = cancelled;
		}

		public List<string> GetAndClearSelectedPhotos()
		{
			// The caller gets a copy, and the stored list is emptied so the next Initialize guard
			// passes.
			var photos = new List<string>(_selectedPhotos);
			_selectedPhotos.Clear();

			return photos;
		}

		public List<string> GetAndClearSelectedDocuments()
		{
			var documents = new List<string>(_selectedDocuments);
			_selectedDocuments.Clear();

			return documents;
		}

		public bool GetAndResetCancelledFlag()
		{
			// The flag is read once and then cleared, so a second call returns false.
			var cancelled = _filePickerCancelled;
			_filePickerCancelled = false;

			return cancelled;
		}

		public void SetSelectedSource(SocialMediaData source)
		{
			_selectedSource = source;
		}

		public SocialMediaData GetSelectedSource()
		{
			return _selectedSource;
		}

		public async Task<bool> Authenticate(SocialMediaItem media, string clientId, string secret, string redirect_uri)
		{
			ICloudSource cloudApi = null;
			if (_connectionHelper.IsInternetAvailable())
			{
				// Since SocialMediaData is a struct, item is a copy. If no entry has this media,
				// Find returns a default value whose CloudApi is null.
				var socialMediaList = SocialMediaList.ToList();
				var item = socialMediaList.Find(obj => obj.Media == media);
				if (item.CloudApi != null && item.CloudApi.SignedIn)
				{
					// GetCloudApi looks up the currently selected source rather than media.
					cloudApi = GetCloudApi();
				}
				else
				{
					WaitingForData = true;
					switch (media)
					{
						// The local disk has no cloud API, so Authenticate returns false for it.
						case SocialMediaItem.OnMyMac:
							cloudApi = null;
							break;
						case SocialMediaItem.GooglePhotos:
							cloudApi = new HP_Google(HP_Google.Platform.Photos, _logHelper);
							await cloudApi.StartAuthentication(clientId, secret, redirect_uri);
							break;
						case SocialMediaItem.GoogleDrive:
							cloudApi = new HP_Google(HP_Google.Platform.Drive, _logHelper);
							await cloudApi.StartAuthentication(clientId, secret, redirect_uri);
							break;
						case SocialMediaItem.Facebook:
							cloudApi = new HP_Facebook(_logHelper);
							await cloudApi.StartAuthentication(clientId, secret, redirect_uri);
							break;
						case SocialMediaItem.Dropbox:
							cloudApi = new HP_Dropbox(_logHelper);
							await cloudApi.StartAuthentication(clientId, secret, redirect_uri);
							break;
					}

					if ((cloudApi != null) && cloudApi.SignedIn)
					{
						// The struct is read, changed and written back by index, because changing
						// a copy would leave the list untouched. Assigning through the indexer
						// also raises the collection's replace notification.
						var listIndex = socialMediaList.FindIndex(obj => obj.Media == media);
						var source = SocialMediaList[listIndex];
						source.CloudApi = cloudApi;
						SocialMediaList[listIndex] = source;
					}

					WaitingForData = false;
				}
			}
			else
			{
				DisplayNoInternet = true;
			}

			// Returns false when offline, for OnMyMac, or when sign-in did not complete.
			return (cloudApi != null) ? cloudApi.SignedIn : false;
		}

		public void LogoutUser()
		{
			var cloudApi = GetCloudApi();
			// Acts on the selected source's API.
			cloudApi.LogoutUser();
		}

		public bool SignedIn()
		{
			var cloudApi = GetCloudApi();
			return (cloudApi != null) ? cloudApi.SignedIn : false;
		}

		public void GetRecents()
		{
			// Runs on the UI thread because it replaces the contents of the bound RecentList.
			AsyncUiContext.Default.ExecuteOnUiThread(async () =>
			{
				WaitingForData = true;
				EnablePrintButton = false;
				RecentList.Clear();

				var recentList = await _appStorage.Restore<RecentPhoto>(_xmlFile);
				foreach (var recent in recentList)
				{
					try
					{
						var photoFile = recent.Path;

						var item = new CloudContent();
						item.Name = string.Empty;
						item.Type = ContentType.Photo;
						item.BaseUrl = photoFile;
						// Each recent file is read fully into memory to serve as its thumbnail. A
						// missing or unreadable file throws, is logged below and is skipped, so
						// RecentList can be shorter than the stored list.
						using (var inputStream = File.Open(photoFile, FileMode.Open))
						{
							item.IconStream = new MemoryStream();
							inputStream.CopyTo(item.IconStream);
						}

						RecentList.Add(item);
					}
					catch (Exception ex)
					{
						_logHelper.LogException("Bad recent file", ex, false, ExtensionInfo.ModuleName(), ExtensionInfo.CurrentMethod());
					}
				}

				WaitingForData = false;

				OnPropertyChanged(nameof(RecentList));
			});
		}

		public void GetFolders(int pageSize)
		{
			// Starts the load without waiting for it to finish.
			GetFoldersAsync(pageSize).ConfigureAwait(false);
		}

		public async Task GetFoldersAsync(int pageSize)
		{
			if (_connectionHelper.IsInternetAvailable())
			{
				WaitingForData = true;
				EnablePrintButton = false;

				var cloudApi = GetCloudApi();
				FolderList.Clear();

				var folders = await cloudApi.GetContainersAsync(pageSize);
				foreach (var folder in folders)
				{
					FolderList.Add(folder);
				}

				var folderName = _pickerResources.GetString("AllPhotosFolderName");
				var rootFolder = new CloudContent()
				{
					Name = folderName,
					Type = ContentType.AllPhotos
				};
				// The synthetic All Photos entry is inserted after the fetch, so it is always
				// first, ahead of the service's folders.
				FolderList.Insert(0, rootFolder);

				WaitingForData = false;

				OnPropertyChanged(nameof(FolderList));
			}
			else
			{
				DisplayNoInternet = true;
			}
		}

		public void GetItems(int pageSize, CloudContent selectedContainer = null)
		{
			GetItemsAsync(pageSize, selectedContainer).ConfigureAwait(false);
		}

		public async Task GetItemsAsync(int pageSize, CloudContent selectedContainer = null)
		{
			if (_connectionHelper.IsInternetAvailable())
			{
				WaitingForData = true;
				EnablePrintButton = false;

				var cloudApi = GetCloudApi();
				ItemList.Clear();

				// A null selectedContainer is passed through to the cloud API unchanged.
				var items = await cloudApi.GetItemsAsync(pageSize, selectedContainer);
				foreach (var item in items)
				{
					ItemList.Add(item);
				}

				WaitingForData = false;

				OnPropertyChanged(nameof(ItemList));
			}
			else
			{
				DisplayNoInternet = true;
			}
		}

		public void GetMoreItems(bool isFolders)
		{
			GetMoreItemsAsync(isFolders).ConfigureAwait(false);
		}

		public async Task GetMoreItemsAsync(bool isFolders)
		{
			if (_connectionHelper.IsInternetAvailable())
			{
				WaitingForData = true;
				var cloudApi = GetCloudApi();
				if (isFolders)
				{
					// The next page replaces the list contents rather than being added to them,
					// and unlike GetFoldersAsync no All Photos entry is inserted.
					FolderList.Clear();

					var folders = await cloudApi.GetMoreItemsAsync();
					foreach (var folder in folders)
					{
						FolderList.Add(folder);
					}

					OnPropertyChanged(nameof(FolderList));
				}
				else
				{
					ItemList.Clear();

					var items = await cloudApi.GetMoreItemsAsync();
					foreach (var item in items)
					{
						ItemList.Add(item);
					}

					OnPropertyChanged(nameof(ItemList));
				}
				WaitingForData = false;
			}
			else
			{
				DisplayNoInternet = true;
			}
		}

		public async Task<string> DownloadItemAsync()
		{
			// Stays empty when offline or when nothing was downloaded, so callers can test for an
			// empty string.
			var path = string.Empty;
			if (_connectionHelper.IsInternetAvailable())
			{
				byte[] itemBytes = null;
				try
				{
					// Both a null SelectedCloudItem and a failed download are caught and logged
					// below. itemBytes then stays null and the empty path is returned.
					if (SelectedCloudItem.IsDownloadable)
					{
						var cloudApi = GetCloudApi();
						itemBytes = await cloudApi.DownloadItemAsync(SelectedCloudItem);
					}
				}
				catch (Exception e)
				{
                    _logHelper?.LogException("Exception", e, false, ExtensionInfo.ModuleName(), ExtensionInfo.CurrentMethod());
				}
                
				if (itemBytes != null)
				{
					var fileName = string.Empty;
					// Facebook, Instagram and unnamed items are saved as .jpg. Other items keep
					// their extension, so "photo.png" becomes a random name such as
					// "k3j2x9qa.t1z.png".
					if ((_selectedSource.Media == SocialMediaItem.Facebook) ||
						(_selectedSource.Media == SocialMediaItem.Instagram) || string.IsNullOrEmpty(SelectedCloudItem.Name))
					{
						//Facebook and Blog likely have no file name.
						fileName = Path.GetRandomFileName() + ".jpg";
					}
					else
					{
                        string extension = Path.GetExtension(SelectedCloudItem.Name);
						fileName = Path.GetRandomFileName() + extension;
					}
					path = Path.Combine(_savePath, fileName);
					// If the random name already exists, its path is returned without writing to
					// the file.
					if (!File.Exists(path))
					{
						using (var file = File.OpenWrite(path))
						{
							await file.WriteAsync(itemBytes, 0, itemBytes.Length);
						}
					}
				}
			}
			else
			{
				DisplayNoInternet = true;
			}

			return path;
		}

		public void HandlePrint(List<string> filePaths)
		{
			var localPaths = new List<string>();

			//Print to PDF file for OnMyMac because local dir can differ from our cached area.
			if (_selectedSource.Media == SocialMediaItem.OnMyMac)
			{
				foreach (var originalPath in filePaths)
				{
					// Files already under _savePath are neither copied nor added to localPaths. If
					// every chosen file is already local, nothing is recorded in the recents
					// store.
					if (!originalPath.StartsWith(_savePath))
					{
						//unique filename to avoid overwrite and data contention
						var extension = Path.GetExtension(originalPath);
						var fileName = Path.GetRandomFileName() + extension;
						var newPath = Path.Combine(_savePath, fileName);

						File.Copy(originalPath, newPath);
						localPaths.Add(newPath);
					}
				}
			}
			else
			{
				// For cloud sources, localPaths is the caller's own list, not a copy.
				localPaths = filePaths;
			}

			if (localPaths.Count > 0)
			{
				//add to the recents store
				Task.Run(async () =>
				{
					var recentList = await _appStorage.Restore<RecentPhoto>(_xmlFile);
					var paths = _selectedSource.Media == SocialMediaItem.OnMyMac ? localPaths : filePaths;
					foreach (var path in paths)
					{
						// Each path is inserted at the front, so a batch [a, b] is stored as [b,
						// a, ...], newest first.
						recentList.Insert(0, new RecentPhoto(path));
					}

					//keep a fix number of recents; remove extra entries and purge files
					if (recentList.Count > _maxRecents)
					{
						var numRecents = recentList.Count;
						var purgeCount = numRecents - _maxRecents;
						for (int n = _maxRecents; n < numRecents; n++)
						{
							File.Delete(recentList[n].Path);
						}
						recentList.RemoveRange(_maxRecents, purgeCount);
					}

					await _appStorage.SaveList(_xmlFile, recentList);
				});
			}

			// Go back to whatever the last view was for the current nav flow
			_navService.GoBack();
		}

		public void HandleItemSelected(CloudContent item)
		{
			SelectedCloudItem = item;
			// A selected item is the only thing that enables printing. Each load method turns it
			// off again.
			EnablePrintButton = true;
		}
		public void HandleNoInternetAcknowledged()
		{
			// Only the flag is cleared, and the interrupted load is not retried.
			DisplayNoInternet = false;
		}
		private void Cancel()
		{
            // Cancel and return to previous view
			_navService.GoBack();
		}

		/// <summary>
		/// Deletes every file in _savePath, not only the recent photos, and empties RecentList. The
		/// recents store itself is not changed here, so a later GetRecents logs each missing file
		/// and skips it.
		/// </summary>
		private void DeleteRecents()
		{
			if (Directory.Exists(_savePath))
			{
				string[] files = Directory.GetFiles(_savePath);
				foreach (var file in files)
				{
					File.Delete(file);
				}

				RecentList.Clear();

				OnPropertyChanged(nameof(RecentList));
			}
		}

		private ICloudSource GetCloudApi()
		{
			// Searches the list on each call. If the selected media is not in the list, this
			// returns null, as it does for OnMyMac.
			return SocialMediaList.ToList().Find(obj => obj.Media == _selectedSource.Media).CloudApi;
		}
	}

	/// <summary>
	/// Path is the only data member, so it is the only value stored for each recents entry.
	/// </summary>
	[DataContract]
	public class RecentPhoto
	{
		public RecentPhoto() { }

		public RecentPhoto(string path)
		{
			Path = path;
		}

		[DataMember]
		public string Path { get; set; }
	}
}
