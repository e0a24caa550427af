using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace HPCloudPhotos.PCL
{
    /// <summary>
    /// List of supported cloud services
    /// </summary>
    public enum CloudService
    {
        /// <summary>
        /// None is 0, so an unset CloudService defaults to None.
        /// </summary>
        None = 0,
        GooglePhotos,
        GoogleDrive,
        Dropbox,
        Facebook,
        Instagram,
        OneDrive,
    }

    /// <summary>
    /// Content Type : Photos/Album etc.
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// None is 0 and is the default.
        /// </summary>
        None = 0,
        AllPhotos,
        Album,
        Photo,
        Document,
        File,
        Folder,
    }

    /// <summary>
    /// Interface for Cloud function redirection
    /// </summary>
    public interface ICloudSource
    {
        List<CloudContent> CloudContents { get; }

        bool SignedIn { get; }
        /// <summary>
        /// MoreItems tells callers whether GetMoreItemsAsync has anything left to return.
        /// </summary>
        bool MoreItems { get; }
        bool NewsFeed { get; set; }

        /// <summary>
        /// Function to start sign-in to the cloud server
        /// </summary>
        Task<bool> StartAuthentication(string clientId, string secret, string redirect_uri);

        /// <summary>
        /// Function to handle redirected authentication token
        /// </summary>
        Task<bool> HandleRedirectAuthentication(string redirect);

        /// <summary>
        /// Function to collect user profile from the server
        /// </summary>
        Task<CloudProfile> GetUserProfileAsync();

        /// <summary>
        /// Log off current user to the cloud serice
        /// </summary>
        void LogoutUser();

        /// <summary>
        /// Cancels whatever call is currently running.
        /// </summary>
        void CancelCurrentOperation();

        /// <summary>
        /// Get photos/items that are in the Album/Directory.
        /// </summary>
        /// <param name="selectedContainer">If null, then root directory contents will be gathered</param>
        Task<List<CloudContent>> GetItemsAsync(int pageSize, CloudContent selectedContainer = null);

        /// <summary>
        /// Get Containers such as Album/Directories
        /// </summary>
        Task<List<CloudContent>> GetContainersAsync(int pageSize);

        /// <summary>
        /// This function should work in conjunction with the GetItemsAsync()
        /// </summary>
        Task<List<CloudContent>> GetMoreItemsAsync();

        /// <summary>
        /// Returns the whole item as a byte array in memory.
        /// </summary>
        Task<byte[]> DownloadItemAsync(CloudContent item);
    }
}
