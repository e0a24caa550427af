/*
 * Contract for the screen that picks photos and documents from the local disk or cloud sources, in
 * a photos, documents or scan context. It signs in to a source, lists recents, folders and items
 * page by page, downloads the selected item and hands file paths to print.
 */
using IXVEVO.ExtensionViewModels.CommonUi;
using HPCloudPhotos.PCL;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.ExtensionsVm.SocialMedia
{
    public enum SocialMediaContext
    {
        Photos,
        Documents,
        Scan
    }

    public enum SocialMediaItem
    {
        OnMyMac,
        GooglePhotos,
        GoogleDrive,
        Dropbox,
        Facebook,
        Instagram
    }

    public interface ISocialMediaVm
    {
        BindableCommand CancelCommand { get; }
        BindableCommand DeleteRecentsCommand { get; }

        bool WaitingForData { get; set; }
        bool EnablePrintButton { get; set; }
        bool HasMoreItems { get; }

        ObservableCollection<SocialMediaData> SocialMediaList { get; }
        ObservableCollection<CloudContent> RecentList { get; }
        ObservableCollection<CloudContent> FolderList { get; }
        ObservableCollection<CloudContent> ItemList { get; }
        CloudContent SelectedCloudItem { get; }

        void Initialize(SocialMediaContext context, IShellTitleBar navService, string savePath);
        void ResetEverything();

        void AddedSelectedPhotos(List<string> photos);
        void AddedSelectedDocuments(List<string> documents);
        /// <summary>
        /// Each setter pairs with a getter that also resets: AddedSelectedPhotos with
        /// GetAndClearSelectedPhotos, documents likewise, and SetCancelledFlag with
        /// GetAndResetCancelledFlag, so a value is read once.
        /// </summary>
        void SetCancelledFlag(bool cancelled);

        List<string> GetAndClearSelectedPhotos();
        List<string> GetAndClearSelectedDocuments();
        bool GetAndResetCancelledFlag();

        void SetSelectedSource(SocialMediaData source);
        SocialMediaData GetSelectedSource();

        Task<bool> Authenticate(SocialMediaItem media, string clientId, string secret, string redirect_uri);

        void LogoutUser();

        bool SignedIn();

        void GetRecents();

        /// <summary>
        /// Each listing call has a void form and a Task form; the Task form is the one a caller can
        /// await for the results to arrive.
        /// </summary>
        void GetFolders(int pageSize);

        Task GetFoldersAsync(int pageSize);

        void GetItems(int pageSize, CloudContent selectedContainer = null);

        Task GetItemsAsync(int pageSize, CloudContent selectedContainer = null);

        void GetMoreItems(bool isFolders);

        Task GetMoreItemsAsync(bool isFolders);

        Task<string> DownloadItemAsync();

        void HandleItemSelected(CloudContent item);

        void HandlePrint(List<string> filePaths);       
    }
}
