/*
 * Lists and downloads a user's Dropbox content behind ICloudSource. Sign-in through DropBoxApi
 * stores a bearer token, and Request attaches it to every POST. GetContainersAsync and
 * GetItemsAsync start a listing and GetMoreItemsAsync follows its cursor; all three go through
 * ListFolderAsync, which keeps CloudContents as the pages gathered so far. _cursor, _hasMore and
 * _listingFolders carry one listing's state between calls, so a continuation always belongs to the
 * most recent first page. Each request creates a new CancellationTokenSource with a 30-second
 * limit, and CancelCurrentOperation cancels whichever one was created last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.Jarvis.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SimpleAuth.Providers;

namespace HPCloudPhotos.PCL
{
    /// <summary>
    /// Dropbox folders and files through its web API (listing at DROPBOX_API_URL, content at
    /// DROPBOX_CONTENT_URL). Requests carry the signed-in user's token; Dropbox refuses them without one.
    /// </summary>
    public class HP_Dropbox : ICloudSource
    {
        HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Replaced by every request, so cancelling it reaches only the request that created it.
        /// </summary>
        CancellationTokenSource _cts;
        public List<CloudContent> CloudContents { get; } = new List<CloudContent>();

        DropBoxApi _dropboxAuthApi = null;
        string _accessToken;
        readonly ILogHelper _logHelper;

        readonly int _httpTimeout = 30000; // 30 seconds
        /// <summary>
        /// Cursor from the last list_folder or continue reply; GetMoreItemsAsync sends it back to
        /// get the next page.
        /// </summary>
        string _cursor;
        bool _hasMore;
        // Whether the last listing was of folders (else of files).
        bool _listingFolders;

        public HP_Dropbox(ILogHelper logHelper = null)
        {
            _logHelper = logHelper;
        }

        public bool SignedIn { get; private set; }

        public bool NewsFeed { get; set; } = false;

        public bool MoreItems
        {
            get
            {
                return _hasMore;
            }
        }

        public async Task<bool> StartAuthentication(string clientId, string secret, string redirect_uri)
        {
            // Each attempt builds a new DropBoxApi, so a later LogoutUser acts on the account of
            // the last attempt.
            _dropboxAuthApi = new DropBoxApi("dropbox", clientId, secret);
            try
            {
                await _dropboxAuthApi.Authenticate();
                _accessToken = _dropboxAuthApi.CurrentOAuthAccount.Token;
                SignedIn = true;
            }
            catch (TaskCanceledException) // The user cancelled the sign-in.
            {
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("StartAuthentication()", ex);
            }
            // Returns false on cancel or error, but an earlier successful sign-in keeps SignedIn
            // and the earlier token as they were.
            return SignedIn;
        }

        public Task<bool> HandleRedirectAuthentication(string redirect)
        {
            // Dropbox sign-in finishes inside Authenticate.
            throw new NotImplementedException("This method is used for HP_Google only.");
        }

        public async Task<CloudProfile> GetUserProfileAsync()
        {
            if (!SignedIn)
            {
                return null;
            }
            // This call takes no argument, so PostAsync sends no body. The email is read from the
            // JSON reply, and a failure status throws instead.
            var account = JObject.Parse(await PostAsync(CommonConventionsPerServer.Singleton.DROPBOX_API_URL + "2/users/get_current_account", null));
            return new CloudProfile() { UserEmail = (string)account["email"] };
        }

        public void LogoutUser()
        {
            // Does nothing when sign-in was never started. Otherwise the finally resets all state
            // even when Logout throws.
            if (_dropboxAuthApi != null)
            {
                try
                {
                    if (SignedIn)
                    {
                        _dropboxAuthApi.Logout();
                    }
                }
                catch (Exception ex)
                {
                    _logHelper?.LogException("LogoutUser()", ex);
                }
                finally
                {
                    SignedIn = false;
                    CloudContents.Clear();
                    _dropboxAuthApi = null;
                    _accessToken = string.Empty;
                }
            }
        }

        public void CancelCurrentOperation()
        {
            if (_cts != null)
            {
                _cts.Cancel();
            }
        }

        /// <summary>
        /// The files of the folder, of the top folder when none is given.
        /// </summary>
        public async Task<List<CloudContent>> GetItemsAsync(int pageSize, CloudContent selectedContainer = null)
        {
            // Only a Folder container supplies a path. Any other container, or none, lists the
            // top, which Dropbox names with the empty path.
            var path = selectedContainer?.Type == ContentType.Folder ? selectedContainer.Id : string.Empty;
            return await ListFolderAsync(false, "2/files/list_folder", new { path, limit = pageSize });
        }

        /// <summary>
        /// The folders at the top.
        /// </summary>
        public async Task<List<CloudContent>> GetContainersAsync(int pageSize)
        {
            // Lists the same top folder as GetItemsAsync; the folders flag decides which of its
            // entries are kept.
            return await ListFolderAsync(true, "2/files/list_folder", new { path = string.Empty, limit = pageSize });
        }

        public async Task<List<CloudContent>> GetMoreItemsAsync()
        {
            // Null, not an empty list, means the last listing has no more pages.
            if (!_hasMore)
            {
                return null;
            }
            // Keeps the same folder-or-file filter as the first page, because the continue call
            // takes only the cursor.
            return await ListFolderAsync(_listingFolders, "2/files/list_folder/continue", new { cursor = _cursor });
        }

        public async Task<byte[]> DownloadItemAsync(CloudContent item)
        {
            _cts = new CancellationTokenSource(_httpTimeout);
            var request = Request(CommonConventionsPerServer.Singleton.DROPBOX_CONTENT_URL + "2/files/download");
            // The download endpoint takes its argument as JSON in the Dropbox-API-Arg header, not
            // in the body, and the reply body is the file content.
            request.Headers.Add("Dropbox-API-Arg", JsonConvert.SerializeObject(new { path = item.Id }));
            var response = await _httpClient.SendAsync(request, _cts.Token);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }

        /// <summary>
        /// A page of the folders (or files) listed; a first page starts the contents anew.
        /// </summary>
        async Task<List<CloudContent>> ListFolderAsync(bool folders, string endpoint, object argument)
        {
            var result = JsonConvert.DeserializeObject<DropboxListFolderResult>(await PostAsync(CommonConventionsPerServer.Singleton.DROPBOX_API_URL + endpoint, JsonConvert.SerializeObject(argument)));
            // Only a first page clears CloudContents; continue pages are appended, so after two
            // pages the list holds the entries of both.
            if (!endpoint.EndsWith("/continue", StringComparison.Ordinal))
            {
                CloudContents.Clear();
            }
            _listingFolders = folders;
            _cursor = result.cursor;
            _hasMore = result.has_more;
            // Entries are filtered after the page arrives. When listing folders, a page of limit
            // 20 holding 5 folders and 15 files returns 5 items, while _hasMore still reflects the
            // whole listing.
            var page = result.entries.Where(e => (e.tag == "folder") == folders).Select(entry => new CloudContent()
            {
                Type = folders ? ContentType.Folder : ContentType.File,
                Name = entry.name,
                Id = entry.path_display,
                IsDownloadable = !folders
            }).ToList();
            CloudContents.AddRange(page);
            return page;
        }

        async Task<string> PostAsync(string url, string json)
        {
            _cts = new CancellationTokenSource(_httpTimeout);
            var request = Request(url);
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            var response = await _httpClient.SendAsync(request, _cts.Token);
            // The body is read before the status check, but EnsureSuccessStatusCode still throws
            // on a failure status, so callers only ever get text from successful replies.
            var result = await response.Content.ReadAsStringAsync();
            response.EnsureSuccessStatusCode();
            return result;
        }

        HttpRequestMessage Request(string url)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            // After LogoutUser the token is empty, so later requests go out without an
            // Authorization header.
            if (!string.IsNullOrEmpty(_accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
            }
            return request;
        }
    }
}
