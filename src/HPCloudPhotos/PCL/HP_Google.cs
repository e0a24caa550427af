/*
 * Lists and downloads a user's items from Google Photos or Google Drive behind one ICloudSource;
 * the Platform passed to the constructor chooses which. The platform decides the sign-in scope,
 * the base address Url uses, and how items and containers are listed. Every listing starts in
 * ListFirstPage, which clears CloudContents and stores a function that fetches one page for a
 * given page token. GetMoreItemsAsync calls that function with the saved _nextPageToken and
 * appends what it returns. The page fetchers set _nextPageToken themselves, and every request
 * builds its own 30-second CancellationTokenSource, which CancelCurrentOperation cancels.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    /// Google Photos (albums and photos) or Google Drive (folders and files) through their web APIs, at
    /// the addresses CommonConventionsPerServer names. Requests carry the signed-in user's token; the
    /// service refuses them without one.
    /// </summary>
    public class HP_Google : ICloudSource
    {
        public enum Platform
        {
            Photos,
            Drive
        }

        /// <summary>
        /// Drive's MIME type for folders; both the queries and the item mapping compare against it
        /// to tell folders from files.
        /// </summary>
        private const string FolderType = "application/vnd.google-apps.folder";

        HttpClient _httpClient = new HttpClient();
        CancellationTokenSource _cts;
        public List<CloudContent> CloudContents { get; } = new List<CloudContent>();

        readonly Platform _platform;
        GoogleApi _googleAuthApi = null;
        string _accessToken;
        readonly ILogHelper _logHelper;

        readonly int _httpTimeout = 30000; // 30 seconds
        /// <summary>
        /// Set by each page fetcher from its reply; a null or empty value makes MoreItems false.
        /// </summary>
        string _nextPageToken;
        // Lists the next page of the last listing from its page token.
        Func<string, Task<List<CloudContent>>> _listNextPage;

        public HP_Google(Platform platform, ILogHelper logHelper = null)
        {
            _platform = platform;
            _logHelper = logHelper;
        }

        public bool SignedIn { get; private set; }

        public bool NewsFeed { get; set; } = false;

        public bool MoreItems
        {
            get
            {
                return !String.IsNullOrEmpty(_nextPageToken);
            }
        }

        public async Task<bool> StartAuthentication(string clientId, string secret, string redirect_uri)
        {
            _googleAuthApi = new GoogleApi("google", clientId, secret);
            // Asks for the platform's read-only scope plus email; GetUserProfileAsync reads the
            // address from the user info.
            _googleAuthApi.Scopes = new[] { _platform == Platform.Photos ? "https://www.googleapis.com/auth/photoslibrary.readonly" : "https://www.googleapis.com/auth/drive.readonly", "email" };
            try
            {
                await _googleAuthApi.Authenticate();
                _accessToken = _googleAuthApi.CurrentOAuthAccount.Token;
                SignedIn = true;
            }
            catch (TaskCanceledException) // The user cancelled the sign-in.
            {
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("StartAuthentication()", ex);
            }
            return SignedIn;
        }

        /// <summary>
        /// Signs in with the access token of the redirect the sign-in page ended on.
        /// </summary>
        public Task<bool> HandleRedirectAuthentication(string redirect)
        {
            var uri = new Uri(redirect);
            // The token may arrive in the fragment or in the query, so both are joined and split
            // on '&'. For a redirect ending in "#access_token=abc&token_type=Bearer", the loop
            // finds "access_token=abc" and stores "abc" unescaped.
            foreach (var part in (uri.Fragment.TrimStart('#') + "&" + uri.Query.TrimStart('?')).Split('&'))
            {
                if (part.StartsWith("access_token=", StringComparison.Ordinal))
                {
                    _accessToken = Uri.UnescapeDataString(part.Substring("access_token=".Length));
                    SignedIn = true;
                }
            }
            // When no access_token part is present, no token is stored and SignedIn keeps its
            // earlier value.
            return Task.FromResult(SignedIn);
        }

        public async Task<CloudProfile> GetUserProfileAsync()
        {
            if (!SignedIn)
            {
                return null;
            }
            // Uses GOOGLE_USERINFO_URL directly rather than Url, because the profile address does
            // not depend on the platform.
            var user = JObject.Parse(await GetStringAsync(CommonConventionsPerServer.Singleton.GOOGLE_USERINFO_URL));
            return new CloudProfile() { UserEmail = (string)user["email"] };
        }

        public void LogoutUser()
        {
            // Does nothing when sign-in was never started. Otherwise the finally resets all state
            // even when Logout throws.
            if (_googleAuthApi != null)
            {
                try
                {
                    if (SignedIn)
                    {
                        _googleAuthApi.Logout();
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
                    _googleAuthApi = null;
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
        /// The photos (of the album) or the files (of the folder); the library's or the drive's top
        /// when no container is given.
        /// </summary>
        public async Task<List<CloudContent>> GetItemsAsync(int pageSize, CloudContent selectedContainer = null)
        {
            if (_platform == Platform.Photos)
            {
                // With no album chosen, or with the AllPhotos entry, photos come from the
                // library-wide mediaItems list by GET, with the page size and token in the query
                // string.
                if (selectedContainer == null || selectedContainer.Type == ContentType.AllPhotos)
                {
                    return await ListFirstPage(token => GetPhotosAsync($"v1/mediaItems?pageSize={pageSize}" + (token == null ? string.Empty : "&pageToken=" + Uri.EscapeDataString(token)), null));
                }
                // An album uses the search endpoint by POST with a JSON body. On the first page
                // the token is null, which Newtonsoft writes as "pageToken": null.
                return await ListFirstPage(token => GetPhotosAsync("v1/mediaItems:search", JsonConvert.SerializeObject(new { albumId = selectedContainer.Id, pageSize, pageToken = token })));
            }
            // Drive lists the children of the chosen folder, or of "root" when no folder is
            // chosen, leaving out folders and trashed files.
            var folder = selectedContainer?.Type == ContentType.Folder ? selectedContainer.Id : "root";
            return await ListFirstPage(token => GetDriveFilesAsync($"'{folder}' in parents and mimeType != '{FolderType}' and trashed = false", pageSize, token));
        }

        /// <summary>
        /// The albums, or the drive's folders.
        /// </summary>
        public async Task<List<CloudContent>> GetContainersAsync(int pageSize)
        {
            if (_platform == Platform.Photos)
            {
                // GetAlbumsAsync does not set _nextPageToken, and ListFirstPage has just cleared
                // it, so MoreItems is false after an album listing.
                return await ListFirstPage(token => GetAlbumsAsync(pageSize));
            }
            // Containers are all non-trashed folders anywhere in the drive, not only those
            // directly under root.
            return await ListFirstPage(token => GetDriveFilesAsync($"mimeType = '{FolderType}' and trashed = false", pageSize, token));
        }

        /// <summary>
        /// The next page of the last listing.
        /// </summary>
        public async Task<List<CloudContent>> GetMoreItemsAsync()
        {
            // Null when nothing has been listed yet or when the last page carried no token.
            if (_listNextPage == null || !MoreItems)
            {
                return null;
            }
            // The stored fetcher sets _nextPageToken again from this reply, so repeated calls walk
            // the pages until the token runs out.
            var more = await _listNextPage(_nextPageToken);
            CloudContents.AddRange(more);
            return more;
        }

        public async Task<byte[]> DownloadItemAsync(CloudContent item)
        {
            _cts = new CancellationTokenSource(_httpTimeout);
            // Photos download from baseUrl + "=d" and Drive files from their alt=media address;
            // both addresses were set when the item was listed, and the bearer token is sent
            // either way.
            var response = await _httpClient.SendAsync(Request(HttpMethod.Get, item.DownloadUrl), _cts.Token);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }

        async Task<List<CloudContent>> ListFirstPage(Func<string, Task<List<CloudContent>>> listPage)
        {
            // State is reset before the first fetch, so a failing fetch leaves an empty list with
            // no next page rather than the previous listing's.
            CloudContents.Clear();
            _nextPageToken = null;
            _listNextPage = listPage;
            var first = await listPage(null);
            CloudContents.AddRange(first);
            return first;
        }

        async Task<List<CloudContent>> GetAlbumsAsync(int pageSize)
        {
            var albums = JsonConvert.DeserializeObject<GooglePhotoAlbumsList>(await GetStringAsync(Url($"v1/albums?pageSize={pageSize}")));
            var contents = new List<CloudContent>();
            foreach (var album in albums.albums ?? new List<GooglePhotoAlbum>())
            {
                contents.Add(new CloudContent()
                {
                    Type = ContentType.Album,
                    Name = album.title,
                    Id = album.id,
                    BaseUrl = album.coverPhotoBaseUrl,
                    IsDownloadable = false
                });
            }
            return contents;
        }

        async Task<List<CloudContent>> GetPhotosAsync(string path, string search)
        {
            _cts = new CancellationTokenSource(_httpTimeout);
            // A null search means a GET of path; otherwise search is the JSON body of a POST.
            var request = Request(search == null ? HttpMethod.Get : HttpMethod.Post, Url(path));
            if (search != null)
            {
                request.Content = new StringContent(search, Encoding.UTF8, "application/json");
            }
            var response = await _httpClient.SendAsync(request, _cts.Token);
            var result = await response.Content.ReadAsStringAsync();
            // Throws on a failure status before the reply is parsed, so a failed page never
            // changes _nextPageToken.
            response.EnsureSuccessStatusCode();
            var photos = JsonConvert.DeserializeObject<GooglePhotoMediaItemsList>(result);
            _nextPageToken = photos.nextPageToken;
            var contents = new List<CloudContent>();
            // A reply without mediaItems yields no items.
            foreach (var photo in photos.mediaItems ?? new List<GooglePhotoMediaItem>())
            {
                // The thumbnail and the photo itself are read from the base URL with their sizes.
                var thumbBytes = await GetBytesAsync(photo.baseUrl + "=w256-h256");
                contents.Add(new CloudContent()
                {
                    Type = ContentType.Photo,
                    Name = photo.filename,
                    Id = photo.id,
                    BaseUrl = photo.baseUrl,
                    DownloadUrl = photo.baseUrl + "=d",
                    IsDownloadable = true,
                    IconStream = new MemoryStream(thumbBytes)
                });
            }
            return contents;
        }

        async Task<List<CloudContent>> GetDriveFilesAsync(string query, int pageSize, string pageToken)
        {
            // Asks only for each file's id, name and mimeType plus the paging fields. The query is
            // escaped so that its spaces and quotes survive in the URL.
            var path = $"drive/v3/files?q={Uri.EscapeDataString(query)}&pageSize={pageSize}&fields=nextPageToken,incompleteSearch,files(id,name,mimeType)";
            var files = JsonConvert.DeserializeObject<GoogleDriveFileItemsList>(await GetStringAsync(Url(path + (pageToken == null ? string.Empty : "&pageToken=" + Uri.EscapeDataString(pageToken)))));
            _nextPageToken = files.nextPageToken;
            var contents = new List<CloudContent>();
            foreach (var file in files.files ?? new List<GoogleDriveFileItem>())
            {
                var folder = file.mimeType == FolderType;
                contents.Add(new CloudContent()
                {
                    Type = folder ? ContentType.Folder : file.mimeType.StartsWith("image/", StringComparison.Ordinal) ? ContentType.Photo : ContentType.Document,
                    Name = file.name,
                    Id = file.id,
                    DownloadUrl = folder ? null : Url($"drive/v3/files/{Uri.EscapeDataString(file.id)}?alt=media"),
                    IsDownloadable = !folder
                });
            }
            return contents;
        }

        async Task<string> GetStringAsync(string url)
        {
            _cts = new CancellationTokenSource(_httpTimeout);
            var response = await _httpClient.SendAsync(Request(HttpMethod.Get, url), _cts.Token);
            var result = await response.Content.ReadAsStringAsync();
            response.EnsureSuccessStatusCode();
            return result;
        }

        async Task<byte[]> GetBytesAsync(string url)
        {
            _cts = new CancellationTokenSource(_httpTimeout);
            var response = await _httpClient.SendAsync(Request(HttpMethod.Get, url), _cts.Token);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }

        HttpRequestMessage Request(HttpMethod method, string url)
        {
            var request = new HttpRequestMessage(method, url);
            // After LogoutUser the token is empty, so later requests go out without an
            // Authorization header.
            if (!string.IsNullOrEmpty(_accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
            }
            return request;
        }

        string Url(string path)
        {
            var conventions = CommonConventionsPerServer.Singleton;
            // The path is appended to the platform's base; "v1/albums?pageSize=20" goes after
            // GOOGLE_PHOTOS_URL, and the "drive/v3/" paths go after GOOGLE_DRIVE_URL.
            return (_platform == Platform.Photos ? conventions.GOOGLE_PHOTOS_URL : conventions.GOOGLE_DRIVE_URL) + path;
        }
    }
}
