/*
 * Connects to the Graph API as an ICloudSource. It signs the user in through SimpleAuth's
 * FacebookApi, then lists the user's photos, albums, album photos or photo posts from the news
 * feed one page at a time, fetching a 256x256 thumbnail for every item, and downloads full-size
 * images. Its methods share several pieces of state: the CloudContents list, the _nextPageUrl
 * paging cursor, the CurrentPhotosContent mode that records which listing is active, and one _cts
 * that each request replaces. StartAuthentication must succeed before anything else. After that, a
 * first-page call sets the mode and resets the cursor, and GetMoreItemsAsync then follows that
 * cursor for the same listing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SimpleAuth;
using SimpleAuth.Providers;
using IXVEVO.Jarvis.Logger;

namespace HPCloudPhotos.PCL
{
    /// <summary>
    /// Every listing and download method reads _accessToken, so they all depend on a successful
    /// StartAuthentication.
    /// </summary>
    public class HP_Facebook : ICloudSource
    {

        /// <summary>
        /// One HttpClient instance serves every Graph call and image download; no per-request
        /// timeout is set on the client itself, so the 30 second limit comes only from the token of
        /// _cts.
        /// </summary>
        HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Replaced before each request, so it always belongs to the most recent call; a new
        /// instance is created per request rather than reused, because a source that has been
        /// cancelled or has timed out cannot be reset.
        /// </summary>
        CancellationTokenSource _cts;
        /// <summary>
        /// Holds the items of the current listing: first-page methods clear it and refill it, and
        /// more-page methods append to it, so after two pages of 25 photos it holds 50 entries.
        /// </summary>
        public List<CloudContent> CloudContents { get; } = new List<CloudContent>();

        string _clientId;
        string _clientSecret;
        string _redirect_uri;

        /// <summary>
        /// Created by StartAuthentication and set back to null by LogoutUser; LogoutUser does
        /// nothing while it is null.
        /// </summary>
        FacebookApi _facebookAuthApi = null;
        Account _account = null;
        OAuthAccount _facebookProfile = null;
        string _userId;
        /// <summary>
        /// User token taken from the authenticated OAuth account and appended as a query parameter
        /// to every Graph request below; LogoutUser sets it to empty.
        /// </summary>
        string _accessToken;
        string _userAccessToken;
        /// <summary>
        /// Filled during sign-in by GetAppAccessToken and GetPageAccessToken; the requests in this
        /// class authenticate with _accessToken instead.
        /// </summary>
        string _appAccessToken;
        string _pageAccessToken;
        CloudContent _selectedFolder;
        readonly ILogHelper _logHelper;

        /// <summary>
        /// Records which kind of listing produced CloudContents, so that GetMoreItemsAsync knows
        /// which endpoint shape and item type the next page has; None means no listing has been
        /// started yet.
        /// </summary>
        public enum PhotosContent
        {
            None = 0,
            Photos = 1,
            Albums = 2,
            AlbumPhotos = 3
        }

        PhotosContent _photosContent = PhotosContent.None;
        /// <summary>
        /// Only the first-page listing methods change this, so it stays the same across
        /// GetMoreItemsAsync calls for that listing.
        /// </summary>
        public PhotosContent CurrentPhotosContent
        {
            get
            {
                return _photosContent;
            }
            private set
            {
                _photosContent = value;
            }
        }

        /// <summary>
        /// Whether the user is logged-in
        /// </summary>
        public bool SignedIn { get; private set; }

        /// <summary>
        /// Switches the container-less listing between photo posts from me/feed (true) and
        /// me/photos (false), and also decides how DownloadItemAsync finds the full image, so it
        /// should hold the same value from listing an item to downloading it.
        /// </summary>
        public bool NewsFeed { get; set; } = false;

        /// <summary>
        /// True while the last page response gave a paging.next URL; Graph omits next on the final
        /// page, which leaves _nextPageUrl null and makes this false.
        /// </summary>
        public bool MoreItems
        {
            get
            {
                return !String.IsNullOrEmpty(_nextPageUrl);
            }
        }

        /// <summary>
        /// Milliseconds passed to each CancellationTokenSource, so a request that has not finished
        /// after 30 seconds is cancelled with TaskCanceledException.
        /// </summary>
        readonly int _httpTimeout = 30000; // 30 seconds
        /// <summary>
        /// Full URL of the next page as returned by Graph, access token included, so the more-page
        /// methods request it as is without adding parameters.
        /// </summary>
        string _nextPageUrl = string.Empty;
        /// <summary>
        /// The logger is optional; every logging call uses ?., so passing null turns logging off
        /// without further checks.
        /// </summary>
        public HP_Facebook(ILogHelper logHelper = null)
        {
            _logHelper = logHelper;
        }

        /// <summary>
        /// Stores the app credentials, runs the interactive OAuth login and then fetches the extra
        /// tokens. Any exception, including a cancelled or timed-out login, is swallowed, and the
        /// method returns SignedIn, which is set only after every step has succeeded. A failure in
        /// GetAppAccessToken therefore reports false even though the user has already logged in.
        /// The redirect_uri is stored but is not passed to FacebookApi.
        /// </summary>
        public async Task<bool> StartAuthentication(string clientId, string secret, string redirect_uri)
        {
            // Log-in
            _clientId = clientId;
            _clientSecret = secret;
            _redirect_uri = redirect_uri;
            _facebookAuthApi = new FacebookApi("facebook", _clientId, _clientSecret);
            if (_facebookAuthApi != null)
            {
                // user_photos covers the photo and album endpoints, user_posts covers the me/feed
                // listing, and email lets GetUserProfileAsync read the address.
                _facebookAuthApi.Scopes = new[] { "user_posts", "user_photos", "email" };
                try
                {
                    // Shows the provider's login UI and completes only when the user finishes or
                    // cancels it; cancelling surfaces as TaskCanceledException in the first catch.
                    _account = await _facebookAuthApi.Authenticate();
                    _facebookProfile = _facebookAuthApi.CurrentOAuthAccount;
                    _accessToken = _facebookProfile.Token;
                    // Runs after the user token is known and before SignedIn is set, so a failure
                    // in either token request leaves the method returning false.
                    _appAccessToken = await GetAppAccessToken();
                    // When me/accounts lists no entries the result is an empty string.
                    _pageAccessToken = await GetPageAccessToken(_accessToken);
                    // Set last, so true means that the user token, the app token and the page
                    // lookup were all obtained.
                    SignedIn = true;

                }
                catch (TaskCanceledException tcex) // Includes timeouts.
                {
                    // Graceful exit after log in timed out because user canceled the authentication.
                }
                catch (Exception)
                {

                }
            }

            // On a failed first attempt SignedIn is still false, because its default is never
            // changed.
            return SignedIn;
        }

        /// <summary>
        /// Only the login-dialog flow of StartAuthentication is used here; calling this always
        /// throws.
        /// </summary>
        public Task<bool> HandleRedirectAuthentication(String redirect)
        {
            throw new NotImplementedException("This method is used for HP_Google only.");
        }

        // https://developers.facebook.com/docs/graph-api/reference/user/picture/
        public async Task<CloudProfile> GetUserProfileAsync()
        {

            // When not signed in, nothing is requested and the method returns null instead of a
            // profile.
            if (SignedIn)
            {
                // Get the user id
                var testUrl = "https://graph.facebook.com/me?fields=id,name,email&access_token=" + _accessToken;
                // Each of the two Graph requests gets its own 30 second source, because a
                // timed-out source cannot be reused for the next call.
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);
                var resultFriendsJSON = await response.Content.ReadAsStringAsync();
                // The body is read before the status check; a non-success status still throws
                // here, so the id and email below are parsed only from a successful response.
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
                // Stores the user id in _userId, and the picture request below is built from it.
                _userId = JsonConvert.DeserializeObject<JObject>(resultFriendsJSON).Value<string>("id");
                // Null when the email field is absent from the response, for example when the
                // email scope was not granted, and that null is returned as UserEmail.
                var email = JsonConvert.DeserializeObject<JObject>(resultFriendsJSON).Value<string>("email");

                // Get the profile picture url
                testUrl = "https://graph.facebook.com/" + _userId + "/picture?redirect=false&access_token=" + _accessToken + "&type=large";
                _cts = new CancellationTokenSource(_httpTimeout);
                response = await _httpClient.GetAsync(testUrl, _cts.Token);
                var friendsResult = await response.Content.ReadAsStringAsync();
                // redirect=false makes Graph return JSON holding the picture URL instead of the
                // image itself, which is why the body is parsed rather than used as bytes.
                FacebookUserPicture userPicture = JsonConvert.DeserializeObject<FacebookUserPicture>(friendsResult);

                // Fetch the picture from the url
                byte[] itemBytes = null;
                try
                {
                    // Runs with no cancellation token, so it is bounded by the HttpClient default
                    // timeout and not by _httpTimeout; a missing data object also throws inside
                    // this try.
                    itemBytes = await _httpClient.GetByteArrayAsync(userPicture.data.url);
                }
                catch(Exception ex)
                {
                    // A picture failure is only logged; the profile is still returned with
                    // UserPicture set to null.
                    _logHelper?.LogException("Get profile picture failed.", ex);
                }

                // Return to caller
                return new CloudProfile()
                {
                    UserEmail = email,
                    UserPicture = itemBytes != null ? new MemoryStream(itemBytes) : null
                };
            }
            else
            {
                // Callers must handle null as the not-signed-in result.
                return null;
            }
        }

        /// <summary>
        /// Does nothing when FacebookApi was never created or has already been cleared, so calling
        /// it twice is harmless. The finally block resets the sign-in state even when Logout
        /// throws.
        /// </summary>
        public void LogoutUser()
        {
            if (_facebookAuthApi != null)
            {
                try
                {
                    // It's a hard logout that doesn't perform a confirmation
                    if (SignedIn)
                    {
                        // Logout is skipped when sign-in never completed, but the cleanup in
                        // finally still runs.
                        _facebookAuthApi.Logout();
                    }
                }
                catch (ArgumentException ae) { }   // Intermittent error thrown from SimpleAuth about a bad account.
                catch (Exception ex) 
                {
                    _logHelper?.LogException("LogoutUser()", ex);
                }
                finally
                {
                    // Clean-up
                    SignedIn = false;
                    // Cleared so that items from the old account are not shown; the paging cursor
                    // and the mode are left as they were.
                    CloudContents.Clear();
                    _facebookAuthApi = null;
                    _accessToken = string.Empty;
                }

            }
        }

        /// <summary>
        /// Cancels only the request that is in flight, because each call replaces _cts; the method
        /// awaiting it receives TaskCanceledException, which the listing methods log and rethrow.
        /// </summary>
        public void CancelCurrentOperation()
        {
            if (_cts != null)
            {
                _cts.Cancel();
            }
        }

        /// <summary>
        /// Gets a list of thumbnails (photos).
        /// </summary>
        /// <param name="pageSize">The page size.</param>
        /// <returns>Thumbnail images in byte[].</returns>
        public async Task<List<CloudContent>> GetItemsAsync(int pageSize, CloudContent selectedContainer = null)
        {
            // Without a container the result depends on NewsFeed: feed photo posts or me/photos,
            // and pageSize is ignored for the feed.
            if (selectedContainer == null)
            {
                if (NewsFeed)
                {
                    return await GetFeedThumbnailsAsync();
                }
                else
                {
                    return await GetThumbnailsAsync(pageSize);
                }
            }
            else
            {
                // An album opens only while the albums list is the current listing; in any other
                // mode, including AlbumPhotos after an album has already been opened, the method
                // falls through and returns null.
                if (CurrentPhotosContent == PhotosContent.Albums)
                {
                    return await GetAlbumPhotosAsync(selectedContainer, pageSize);
                }
            }
            // Callers get null, not an empty list, when no branch applies.
            return null;
        }

        /// <summary>
        /// Gets a list of containers (albums).
        /// </summary>
        /// <param name="pageSize">The page size.</param>
        /// <returns>A list of CloudContents.</returns>
        public async Task<List<CloudContent>> GetContainersAsync(int pageSize)
        {
            // Also sets the mode to Albums, which GetItemsAsync needs before a selected album can
            // be opened.
            return await GetAlbumsAsync(pageSize);
        }

        /// <summary>
        /// Gets item using the next URL
        /// </summary>
        /// <returns></returns>
        public async Task<List<CloudContent>> GetMoreItemsAsync()
        {
            // Chooses the continuation from the mode set by the last first-page call. The Photos
            // branch checks NewsFeed again, so changing NewsFeed between pages sends a feed cursor
            // to the photo parser or the reverse.
            if (CurrentPhotosContent == PhotosContent.Photos)
            {
                if (NewsFeed)
                {
                    return await GetMoreFeedThumbnailsAsync();
                }
                else
                {
                    return await GetMorePhotosAsync();
                }                    
            }
            else if (CurrentPhotosContent == PhotosContent.Albums)
            {
                return await GetMoreAlbumsAsync();
            }
            // In AlbumPhotos mode the next page comes from the album opened last, because
            // _nextPageUrl was set by GetAlbumPhotosAsync.
            if (CurrentPhotosContent == PhotosContent.AlbumPhotos)
            {
                return await GetMoreAlbumPhotosAsync();
            }
            // Reached in None mode, that is, before any listing; returns null.
            return null;
        }

        /// <summary>
        /// Downloads a photo.
        /// </summary>
        /// <param name="item">CloudContent object.</param>
        /// <returns>The photo byte[].</returns>
        public async Task<byte[]> DownloadItemAsync(CloudContent item)
        {
            // Stays null when the image list of a photo is empty, so callers can receive null
            // without an exception.
            byte[] thumbBytes = null;

            // NewsFeed has the full picture url. Unfortunately, Container mode does not have the full picture.
            if (NewsFeed)
            {
                // Get the specific photo
                var testUrl = item.DownloadUrl;
                // Feed items carry full_picture in DownloadUrl, so one request fetches the image
                // bytes directly without another Graph lookup.
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);
                var resultFriendsJSON = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check

                // The photo is in byte[] format
                thumbBytes = await response.Content.ReadAsByteArrayAsync();
            }
            else
            {
                // Outside feed mode, Graph is first asked for the image variants of the photo by
                // id, and the chosen variant URL is then fetched in a second request.
                var testUrl = "https://graph.facebook.com/" + item.Id;
                testUrl += "?fields=images";
                testUrl += "&access_token=" + _accessToken;

                // Get the specific photo
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);
                var resultFriendsJSON = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check

                // Get the size dictionary, pick the 1st element
                var data = JsonConvert.DeserializeObject<FacebookImagesList>(resultFriendsJSON);
                // The first entry of images is taken as is; for a photo with three sizes, only
                // images[0].source is fetched, whatever its width.
                if (data.images.Count > 0)
                {
                    // Get the image source url,  get the actual photo.
                    _cts = new CancellationTokenSource(_httpTimeout);
                    // Each of the two downloads gets a fresh 30 second source, so
                    // CancelCurrentOperation at this point cancels only the image fetch.
                    response = await _httpClient.GetAsync(data.images[0].source, _cts.Token);
                    var photo = await response.Content.ReadAsStringAsync();
                    response.EnsureSuccessStatusCode();

                    // The photo is in byte[] format
                    thumbBytes = await response.Content.ReadAsByteArrayAsync();
                }
            }

            // Return to caller
            return thumbBytes;
        }

        /// <summary>
        /// Gets a list of thumbnails (photos).
        /// </summary>
        /// <param name="pageSize">The page size.</param>
        /// <returns>Thumbnail images in byte[].</returns>
        async Task<List<CloudContent>> GetThumbnailsAsync(int pageSize)
        {
            // Starting a new listing resets the mode, the items and the cursor together, so a
            // later GetMoreItemsAsync continues this listing rather than an earlier one.
            CurrentPhotosContent = PhotosContent.Photos;
            CloudContents.Clear();
            _nextPageUrl = string.Empty;
            try
            {
                // pageSize goes into limit, so pageSize 25 asks Graph for at most 25 photos in
                // this first page.
                var testUrl = "https://graph.facebook.com/me/photos?access_token=" + _accessToken + "&limit=" + pageSize;
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);

                var result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
                var picData = JsonConvert.DeserializeObject<FacebookPhotosData>(result);
                foreach(var pic in picData.data)
                {
                    // One extra request per photo, made one after another; a page of 25 photos
                    // makes 26 requests, and one failed thumbnail fails the whole page.
                    var thumbBytes =  await GetThumbnail(pic.id);
                    CloudContent cc = new CloudContent()
                    {
                        Type = ContentType.Photo,
                        Name = (pic.name != null) ? pic.name : String.Empty,
                        Id = pic.id,
                        IsDownloadable = true,
                        IconStream = new MemoryStream(thumbBytes)
                    };
                    // Items are added to the shared list, and that same list instance is returned
                    // to the caller.
                    CloudContents.Add(cc);
                }

                // Get the next url
                if (picData.paging != null)
                {
                    // When paging is missing the cursor stays empty, so MoreItems reports false.
                    _nextPageUrl = picData.paging.next;
                }



            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetThumbnailsAsync()", ex);
                // The logger receives the exception before it goes back to the caller.
                throw ex;
            }
            return CloudContents;
        }

        /// <summary>
        /// Gets the next URL of the photos
        /// </summary>
        /// <returns></returns>
        async Task<List<CloudContent>> GetMorePhotosAsync()
        {
            // Only the new page is returned, while CloudContents also gets every item, so it keeps
            // growing across pages.
            List<CloudContent> moreItems = new List<CloudContent>();
            try
            {
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(_nextPageUrl, _cts.Token);
                var result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
                var picData = JsonConvert.DeserializeObject<FacebookPhotosData>(result);
                foreach (var pic in picData.data)
                {
                    var thumbBytes = await GetThumbnail(pic.id);
                    CloudContent cc = new CloudContent()
                    {
                        Type = ContentType.Photo,
                        Name = pic.name,
                        Id = pic.id,
                        IsDownloadable = true,
                        IconStream = new MemoryStream(thumbBytes)
                    };
                    moreItems.Add(cc);
                    // The same CloudContent instance goes into both lists, so its IconStream is
                    // shared by the two.
                    CloudContents.Add(cc);
                }

                // Get the next url
                if (picData.paging != null)
                {
                    // Overwrites the cursor with the next URL, or with null on the last page,
                    // which ends MoreItems.
                    _nextPageUrl = picData.paging.next;
                }

            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetMorePhotosAsync()", ex);
                throw ex;
            }

            return moreItems;
        }

        /// <summary>
        /// Gets the list of albums.
        /// </summary>
        /// <param name="pageSize">Number of items in one page.</param>
        /// <returns>List<CloudContent> containing list of albums.</returns>
        async Task<List<CloudContent>> GetAlbumsAsync(int pageSize)
        {
            // Starts the albums listing; GetItemsAsync opens an album only while this mode is
            // current.
            CurrentPhotosContent = PhotosContent.Albums;
            CloudContents.Clear();
            _nextPageUrl = string.Empty;
            try
            {
                var testUrl = "https://graph.facebook.com/me/albums?access_token=" + _accessToken + "&limit=" + pageSize;
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);

                var result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
                var picData = JsonConvert.DeserializeObject<FacebookPhotosData>(result);
                // The same picture endpoint is used for album ids, which gives each album a cover
                // thumbnail.
                foreach (var pic in picData.data)
                {
                    // Try to get the thumbnail using the hard-coded size, 256x256
                    var thumbBytes = await GetThumbnail(pic.id);
                    // Albums are flagged as downloadable like photos, but DownloadItemAsync asks
                    // for their images field in the same way it does for a photo.
                    CloudContent cc = new CloudContent()
                    {
                        Type = ContentType.Album,
                        Name = pic.name,
                        Id = pic.id,
                        IsDownloadable = true,
                        IconStream = new MemoryStream(thumbBytes)
                    };
                    CloudContents.Add(cc);
                }

                // Get the next url
                if (picData.paging != null)
                {
                    _nextPageUrl = picData.paging.next;
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetThumbnailsAsync()", ex);
                throw ex;
            }
            // Returns the shared CloudContents list, as the other first-page methods do.
            return CloudContents;
        }

        /// <summary>
        /// Gets the next URL of the albums
        /// </summary>
        /// <returns></returns>
        async Task<List<CloudContent>> GetMoreAlbumsAsync()
        {
            // Appends album pages to CloudContents and returns only the new ones.
            List<CloudContent> moreItems = new List<CloudContent>();
            try
            {
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(_nextPageUrl, _cts.Token);
                var result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
                var picData = JsonConvert.DeserializeObject<FacebookPhotosData>(result);
                foreach (var pic in picData.data)
                {
                    var thumbBytes = await GetThumbnail(pic.id);
                    CloudContent cc = new CloudContent()
                    {
                        Type = ContentType.Album,
                        Name = pic.name,
                        Id = pic.id,
                        IsDownloadable = true,
                        IconStream = new MemoryStream(thumbBytes)
                    };
                    moreItems.Add(cc);
                    CloudContents.Add(cc);
                }


                // Get the next url
                if (picData.paging != null)
                {
                    _nextPageUrl = picData.paging.next;
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetMorePhotosAsync()", ex);
                throw ex;
            }

            return moreItems;
        }

        /// <summary>
        /// Gets the list of album photos.
        /// </summary>
        /// <param name="selectedAlbum">Selected album's id.</param>
        /// <param name="pageSize">Number of items in one page.</param>
        /// <returns>List<CloudContent> containing list of photos.</returns>
        async Task<List<CloudContent>> GetAlbumPhotosAsync(CloudContent selectedAlbum, int pageSize)
        {
            // Replaces the albums list with the contents of the album, so CloudContents no longer
            // holds the album entries after this call.
            CurrentPhotosContent = PhotosContent.AlbumPhotos;
            CloudContents.Clear();
            _nextPageUrl = string.Empty;
            try
            {
                // The album id takes the place of me, giving <album id>/photos with the same limit
                // paging as me/photos.
                var testUrl = "https://graph.facebook.com/" + selectedAlbum.Id + "/photos?access_token=" + _accessToken + "&limit=" + pageSize;
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);

                var result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
                var picData = JsonConvert.DeserializeObject<FacebookPhotosData>(result);
                foreach (var pic in picData.data)
                {
                    var thumbBytes = await GetThumbnail(pic.id);
                    CloudContent cc = new CloudContent()
                    {
                        Type = ContentType.Photo,
                        Name = pic.name,
                        Id = pic.id,
                        IsDownloadable = true,
                        IconStream = new MemoryStream(thumbBytes)
                    };
                    CloudContents.Add(cc);
                }

                // Get the next url
                if (picData.paging != null)
                {
                    _nextPageUrl = picData.paging.next;
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetThumbnailsAsync()", ex);
                throw ex;
            }
            return CloudContents;
        }

        /// <summary>
        /// Gets the next URL of the albums
        /// </summary>
        /// <returns></returns>
        async Task<List<CloudContent>> GetMoreAlbumPhotosAsync()
        {
            // Continues the photo list of the album opened last, returning only the new page while
            // also appending to CloudContents.
            List<CloudContent> moreItems = new List<CloudContent>();
            try
            {
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(_nextPageUrl, _cts.Token);
                var result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
                var picData = JsonConvert.DeserializeObject<FacebookPhotosData>(result);
                foreach (var pic in picData.data)
                {
                    var thumbBytes = await GetThumbnail(pic.id);
                    CloudContent cc = new CloudContent()
                    {
                        Type = ContentType.Photo,
                        Name = pic.name,
                        Id = pic.id,
                        IsDownloadable = true,
                        IconStream = new MemoryStream(thumbBytes)
                    };
                    moreItems.Add(cc);
                    CloudContents.Add(cc);
                }

                // Get the next url
                if (picData.paging != null)
                {
                    _nextPageUrl = picData.paging.next;
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetMorePhotosAsync()", ex);
                throw ex;
            }

            return moreItems;
        }

        /// <summary>
        /// Gets a list of thumbnails (photos).
        /// </summary>
        /// <returns>Thumbnail images in byte[].</returns>
        async Task<List<CloudContent>> GetFeedThumbnailsAsync()
        {
            // The feed listing shares the Photos mode with me/photos; NewsFeed tells the two apart
            // in GetMoreItemsAsync.
            CurrentPhotosContent = PhotosContent.Photos;
            CloudContents.Clear();
            _nextPageUrl = string.Empty;
            try
            {
                // Fetch enough number of items so that we could capture enough number of important items because the 
                // "?type=photo&filter=app_2305272732&fields=id,message,object_id,type,full_picture,status_type" filter will kill the returned items from the feed. 
                var testUrl = "https://graph.facebook.com/me/feed?access_token=" + _accessToken + "&type=photo&filter=app_2305272732&fields=id,message,object_id,type,full_picture,status_type&limit=70";  
                // The limit is fixed at 70 instead of pageSize, because filtering by status_type
                // below drops many posts; a page of 70 posts might yield only a few photo items,
                // or none.
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);

                var result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
                // Parsed into FacebookFeedData; each post carries object_id and full_picture,
                // which the items below use.
                var feedData = JsonConvert.DeserializeObject<FacebookFeedData>(result);

                // Remove all the non "added_photos" type
                var photoFeeds = feedData.data.FindAll(feed => "added_photos".Equals(feed.status_type));

                // Create the CloudContent and fetch the thumbnails
                foreach (var feed in photoFeeds)
                {
                    // object_id is the photo behind the post, so both the thumbnail and the item
                    // Id refer to the photo and not to the post.
                    var thumbBytes = await GetThumbnail(feed.object_id);
                    CloudContent cc = new CloudContent()
                    {
                        Type = ContentType.Photo,
                        Name = (feed.message != null) ? feed.message : String.Empty,
                        Id = feed.object_id,
                        DownloadUrl = feed.full_picture,
                        IsDownloadable = true,
                        IconStream = new MemoryStream(thumbBytes)
                    };
                    CloudContents.Add(cc);
                }

                // Get the next url
                if (feedData.paging != null)
                {
                    _nextPageUrl = feedData.paging.next;
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetThumbnailsAsync()", ex);
                throw ex;
            }
            return CloudContents;
        }

        /// <summary>
        /// Unlike the other more-page methods, this one clears CloudContents and returns it, so the
        /// caller receives only the new page and the earlier feed items are dropped from the shared
        /// list.
        /// </summary>
        async Task<List<CloudContent>> GetMoreFeedThumbnailsAsync()
        {
            CurrentPhotosContent = PhotosContent.Photos;
            // _nextPageUrl is not reset here, because it holds the URL that is about to be
            // requested.
            CloudContents.Clear();
            try
            {
                _cts = new CancellationTokenSource(_httpTimeout);
                HttpResponseMessage response = await _httpClient.GetAsync(_nextPageUrl, _cts.Token);
                var result = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
                var feedData = JsonConvert.DeserializeObject<FacebookFeedData>(result);

                // Remove all the non "added_photos" type
                var photoFeeds = feedData.data.FindAll(feed => "added_photos".Equals(feed.status_type));

                // Create the CloudContent and fetch the thumbnails
                foreach (var feed in photoFeeds)
                {
                    var thumbBytes = await GetThumbnail(feed.object_id);
                    CloudContent cc = new CloudContent()
                    {
                        Type = ContentType.Photo,
                        Name = (feed.message != null) ? feed.message : String.Empty,
                        Id = feed.object_id,
                        DownloadUrl = feed.full_picture,
                        IsDownloadable = true,
                        IconStream = new MemoryStream(thumbBytes)
                    };
                    CloudContents.Add(cc);
                }

                // Get the next url
                if (feedData.paging != null)
                {
                    _nextPageUrl = feedData.paging.next;
                }
            }
            catch (Exception ex)
            {
                _logHelper?.LogException("GetThumbnailsAsync()", ex);
                throw ex;
            }
            return CloudContents;
        }

        /// <summary>
        /// Get the thumbnail (max 256x256) from the photo id.
        /// </summary>
        /// <param name="id">The photo's id.</param>
        /// <returns>The thumbnail image in byte[].</returns>
        async Task<byte[]> GetThumbnail(string id)
        {
            // Works for any id that Graph serves a picture for; the photo and album listings and
            // the feed items all pass their ids here.
            var testUrl = "https://graph.facebook.com/" + id;
            testUrl += "/picture?access_token=" + _accessToken;
            // Graph returns the image itself rather than JSON for this request, and width and
            // height are the 256x256 size that the summary refers to.
            testUrl += "&width=256&height=256";

            // Get the specific photo
            _cts = new CancellationTokenSource(_httpTimeout);
            HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);
            var resultFriendsJSON = await response.Content.ReadAsStringAsync();
            // GetAsync buffers the body by default, so it can be read again as bytes after the
            // string read.
            response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check

            // The photo is in byte[] format
            var thumbBytes = await response.Content.ReadAsByteArrayAsync();

            // Return to caller
            return thumbBytes;
        }

        /// <summary>
        /// Gets the application access token.
        /// </summary>
        /// <returns>App access token.</returns>
        async Task<string> GetAppAccessToken()
        {
            // Uses the client_credentials grant, so it needs only the client id and secret from
            // StartAuthentication, not the user token.
            string Result = string.Empty;

            var testUrl = "https://graph.facebook.com/oauth/access_token?client_id=" 
                                                + _clientId + "&client_secret=" + _clientSecret + "&grant_type=client_credentials";

            _cts = new CancellationTokenSource(_httpTimeout);
            HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);
            var resultFriendsJSON = await response.Content.ReadAsStringAsync();
            response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check

            // Reads access_token from the JSON body, which is null if the field is missing.
            return JsonConvert.DeserializeObject<JObject>(resultFriendsJSON).Value<string>("access_token");
        }

        /// <summary>
        /// Gets my user id.
        /// </summary>
        /// <param name="token">The access token.</param>
        /// <returns>User id.</returns>
        async Task<string> GetUserId(string token)
        {
            // Runs the same me lookup as GetUserProfileAsync, but only returns the id and does not
            // store it in _userId.
            string Result = string.Empty;

            var testUrl = "https://graph.facebook.com/me?fields=id,name,email&access_token=" + token;
            _cts = new CancellationTokenSource(_httpTimeout);
            HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);
            var resultFriendsJSON = await response.Content.ReadAsStringAsync();
            response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check

            return JsonConvert.DeserializeObject<JObject>(resultFriendsJSON).Value<string>("id");
        }

        /// <summary>
        /// Gets the page access token.
        /// </summary>
        /// <param name="userAccessToken">The user access token.</param>
        /// <returns>A page access token.</returns>
        async Task<string> GetPageAccessToken(string userAccessToken)
        {
            // Stays empty when me/accounts lists nothing, which is the result StartAuthentication
            // stores.
            string pageToken = string.Empty;
            var testUrl = "https://graph.facebook.com/me/accounts?access_token=" + userAccessToken;
            _cts = new CancellationTokenSource(_httpTimeout);
            HttpResponseMessage response = await _httpClient.GetAsync(testUrl, _cts.Token);
            var resultFriendsJSON = await response.Content.ReadAsStringAsync();
            response.EnsureSuccessStatusCode(); //response.IsSuccessStatusCode for a boolean check
            var fbAccounts = JsonConvert.DeserializeObject<FacebookData>(resultFriendsJSON);
            // With several pages listed, only the token of data[0] is kept, so the order given by
            // Graph decides which page it is.
            if (fbAccounts != null && fbAccounts.data.Count > 0)
            {
                // Pick the 1st element in the list.
                pageToken = fbAccounts.data[0].access_token;
            }

            return pageToken;
        }
    }



    /// <summary>
    /// Maps the perms array nested inside an account entry of me/accounts.
    /// </summary>
    public class FacebookPermissions
    {
        [JsonProperty(PropertyName = "perms")]
        public List<string> perms { get; set; }
    }    
    /// <summary>
    /// One entry of me/accounts; GetPageAccessToken reads only access_token.
    /// </summary>
    public class FacebookAccount
    {
        [JsonProperty(PropertyName = "category")]
        public string category { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }
        [JsonProperty(PropertyName = "access_token")]
        public string access_token { get; set; }
        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
        [JsonProperty(PropertyName = "perms")]
        public FacebookPermissions perms { get; set; }

    }
    /// <summary>
    /// Top-level me/accounts response; data may be an empty list when the user has no pages.
    /// </summary>
    public class FacebookData
    {
        [JsonProperty(PropertyName = "data")]
        public List<FacebookAccount> data { get; set; }
    }


    /// <summary>
    /// Fields of the picture data returned with redirect=false; all are strings, and
    /// GetUserProfileAsync reads only url.
    /// </summary>
    public class FacebookUserPictureInfo
    {
        [JsonProperty(PropertyName = "height")]
        public string height { get; set; }
        [JsonProperty(PropertyName = "is_silhouette")]
        public string is_silhouette { get; set; }
        [JsonProperty(PropertyName = "url")]
        public string url { get; set; }
        [JsonProperty(PropertyName = "width")]
        public string width { get; set; }
    }

    /// <summary>
    /// Cursor pair that Graph sends in paging; the paging code here follows only next.
    /// </summary>
    public class FacebookCursors
    {
        [JsonProperty(PropertyName = "before")]
        public string before { get; set; }
        [JsonProperty(PropertyName = "after")]
        public string after { get; set; }
    }

    /// <summary>
    /// A null next marks the last page, and that null, stored in _nextPageUrl, is what makes
    /// MoreItems false.
    /// </summary>
    public class FacebookPaging
    {
        [JsonProperty(PropertyName = "cursors")]
        public FacebookCursors cursors { get; set; }
        [JsonProperty(PropertyName = "next")]
        public string next { get; set; }
    }

    /// <summary>
    /// Wraps the picture info under data, as GetUserProfileAsync expects.
    /// </summary>
    public class FacebookUserPicture
    {
        [JsonProperty(PropertyName = "data")]
        public FacebookUserPictureInfo data { get; set; }
    }



    /// <summary>
    /// Shared by photo and album entries, since both lists come back with id and name.
    /// </summary>
    public class FacebookPhoto
    {
        [JsonProperty(PropertyName = "created_time")]
        public string created_time { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }
        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
    }
    /// <summary>
    /// Used for me/photos, me/albums and album photo pages alike; paging may be absent, which
    /// leaves the cursor unchanged.
    /// </summary>
    public class FacebookPhotosData
    {
        [JsonProperty(PropertyName = "data")]
        public List<FacebookPhoto> data { get; set; }
        [JsonProperty(PropertyName = "paging")]
        public FacebookPaging paging { get; set; }
    }
    /// <summary>
    /// One size variant from the images field; DownloadItemAsync uses source of the first entry.
    /// </summary>
    public class FacebookImage
    {
        [JsonProperty(PropertyName = "height")]
        public int height { get; set; }
        [JsonProperty(PropertyName = "source")]
        public string source { get; set; }
        [JsonProperty(PropertyName = "width")]
        public int width { get; set; }
    }
    /// <summary>
    /// Response of &lt;id&gt;?fields=images; images holds every stored size of the photo.
    /// </summary>
    public class FacebookImagesList
    {
        [JsonProperty(PropertyName = "images")]
        public List<FacebookImage> images { get; set; }
        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
    }


    /// <summary>
    /// One feed post with the fields requested in GetFeedThumbnailsAsync.
    /// </summary>
    public class FacebookFeed
    {
        [JsonProperty(PropertyName = "images")]
        public List<FacebookImage> images { get; set; }
        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
        [JsonProperty(PropertyName = "message")]
        public string message { get; set; }
        [JsonProperty(PropertyName = "object_id")]
        public string object_id { get; set; }
        [JsonProperty(PropertyName = "full_picture")]
        public string full_picture { get; set; }
        /// <summary>
        /// Declared as object, and the listing keeps a post only when "added_photos".Equals returns
        /// true for this value.
        /// </summary>
        [JsonProperty(PropertyName = "status_type")]
        public object status_type { get; set; }
    }

    /// <summary>
    /// A feed page; its paging.next drives GetMoreFeedThumbnailsAsync.
    /// </summary>
    public class FacebookFeedData
    {
        [JsonProperty(PropertyName = "data")]
        public List<FacebookFeed> data { get; set; }
        [JsonProperty(PropertyName = "paging")]
        public FacebookPaging paging { get; set; }
    }

}
