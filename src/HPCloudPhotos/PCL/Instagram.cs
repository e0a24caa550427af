/*
 * Signs in to Instagram through SimpleAuth's InstagramApi and turns the signed-in user's recent
 * media into CloudContent items for the ICloudSource interface. StartAuthentication must succeed
 * first, because it stores the access token that the profile and media requests append to their
 * URLs. GetItemsAsync fills CloudContents with the first page and records the pagination next_url.
 * GetMoreItemsAsync then follows that URL, appends to the same list and records the next URL,
 * while MoreItems reports whether one remains. Thumbnails are downloaded while each page is built,
 * and DownloadItemAsync later fetches the full image; the Insta* types mirror the JSON these
 * endpoints return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;
using Newtonsoft.Json;
using SimpleAuth;
using SimpleAuth.Providers;
using System.Net.Http;
using System.Net.Http.Headers;

namespace HPCloudPhotos.PCL
{
	public class HP_Instagram : ICloudSource
	{
		/// <summary>
		/// Replaced with a new source before each timed request, so each request gets its own
		/// timer; the previous source is simply dropped, not cancelled.
		/// </summary>
		CancellationTokenSource _cts;

		private string _clientId;
		private string _clientSecret;
		private string _redirect_uri;

		SimpleAuth.Providers.InstagramApi _instagramAuthApi;
		Account _account = null;
		OAuthAccount _instagramProfile;
		private string _userId;
		private string _accessToken;
		private CloudContent _selectedFolder = null;
		public bool NewsFeed { get; set; } = false;

		/// <summary>
		/// This property is updated in the <see cref="StartAuthentication"/> method
		/// when the user authenticates with the service.
		/// </summary>
		public bool SignedIn { get; private set; }

		/// <summary>
		/// False until a page response carries a non-empty next_url, because _nextPageUrl starts as
		/// an empty string.
		/// </summary>
		public bool MoreItems
		{
			get { return !string.IsNullOrEmpty(_nextPageUrl); }
		}

		private HttpClient _httpClient = new HttpClient();
		/// <summary>
		/// Milliseconds: 30000 gives each timed request 30 seconds before its token cancels it.
		/// </summary>
		private readonly int _httpTimeout = 30000;
		/// <summary>
		/// GetItemsAsync clears and refills this list and returns the same instance, so later
		/// appends made by GetMoreItemsAsync also show up in a list the caller already holds.
		/// </summary>
		public List<CloudContent> CloudContents { get; } = new List<CloudContent>();
		private string _nextPageUrl = "";

		/// <summary>
		/// logHelper is optional; every log call uses ?., so passing null just turns logging off.
		/// </summary>
		public HP_Instagram(ILogHelper logHelper = null)
		{
			_logHelper = logHelper;
		}

		readonly ILogHelper _logHelper;
		/// <summary>
		/// Calling this method starts the process for authenticating with the service.
		/// </summary>
		/// <returns>Returns true if authentication was successful and false
		/// if it was cancelled or some error happened.</returns>
		public async Task<bool> StartAuthentication(string clientId, string secret, string redirect_uri)
		{
			_clientId = clientId;
			_clientSecret = secret;
			_redirect_uri = redirect_uri;

			// A new InstagramApi is built on every call, so the last call's credentials replace
			// any earlier ones.
			_instagramAuthApi = new InstagramApi("instagram", _clientId, _clientSecret, _redirect_uri, null);

			// Any failure, including a cancelled sign-in, only skips the assignments below, so the
			// method returns whatever SignedIn already was: false on a first failed attempt.
			try
			{
				_account = await _instagramAuthApi.Authenticate();
				_instagramProfile = _instagramAuthApi.CurrentOAuthAccount;
				_accessToken = _instagramProfile.Token;

				// Set only after the token has been read, so an exception while reading the
				// account leaves SignedIn unchanged.
				SignedIn = true;
			}
			catch (TaskCanceledException) { }
			catch (Exception) { }

			return SignedIn;
		}

		public async Task<CloudProfile> GetUserProfileAsync()
		{
			// Without a sign-in this returns null instead of making a request.
			if (SignedIn)
			{
				string url = "https://api.instagram.com/v1/users/self/?access_token=" + _accessToken;
				_cts = new CancellationTokenSource(_httpTimeout);
				HttpResponseMessage response = await _httpClient.GetAsync(url, _cts.Token);
				var json = await response.Content.ReadAsStringAsync();
				response.EnsureSuccessStatusCode();

				InstaSelfData selfData = JsonConvert.DeserializeObject<InstaSelfData>(json);
				_userId = selfData.data.id;
				var userName = selfData.data.full_name;
				var picture = selfData.data.profile_picture;

				// The profile_picture URL from the first response is fetched as a second request
				// with its own 30-second budget.
				_cts = new CancellationTokenSource(_httpTimeout);
				response = await _httpClient.GetAsync(picture, _cts.Token);
				response.EnsureSuccessStatusCode();

				// A failure while reading the picture bytes is logged and leaves itemBytes null,
				// so the profile comes back with no picture; a failing status code throws before
				// this point instead.
				byte[] itemBytes = null;
				try
				{
					itemBytes = await response.Content.ReadAsByteArrayAsync();
				}
				catch (Exception ex)
				{
					_logHelper?.LogException("Get profile picture failed.", ex);
				}

				// UserEmail is given full_name, because this response has no email field.
				return new CloudProfile
				{
					UserEmail = userName,
					UserPicture = itemBytes != null ? new MemoryStream(itemBytes) : null
				};
			}
			return null;
		}

		public Task<bool> HandleRedirectAuthentication(string redirect)
		{
			throw new NotImplementedException("This method is used for HP_Google only.");
		}

		public void LogoutUser()
		{
			// Does nothing if authentication was never started; the finally block resets local
			// state even when Logout throws, with ArgumentException ignored and other errors
			// logged.
			if (_instagramAuthApi != null)
			{
				try
				{
					if (SignedIn)
					{
						_instagramAuthApi.Logout();
					}
				}
				catch (ArgumentException)
				{
				}
				catch (Exception ex)
				{
					_logHelper?.LogException("LogoutUser()", ex);
				}
				finally
				{
					SignedIn = false;
					CloudContents.Clear();
					_instagramAuthApi = null;
					_accessToken = string.Empty;
				}
			}
		}

		public void CancelCurrentOperation()
		{
			throw new System.NotImplementedException();
		}

		public async Task<List<CloudContent>> GetItemsAsync(int pageSize, CloudContent selectedContainer = null)
		{
			// Each call requests the first page again and replaces what CloudContents held with
			// it. The pageSize value goes straight into the count query parameter.
			string url = "https://api.instagram.com/v1/users/self/media/recent/?access_token=" + _accessToken + "&count=" + pageSize;
			// Each thumbnail below is awaited in turn, so a page of N posts makes N + 1 requests,
			// and one failed thumbnail throws after CloudContents has already been cleared and
			// partly refilled.
			_cts = new CancellationTokenSource(_httpTimeout);
			HttpResponseMessage response = await _httpClient.GetAsync(url, _cts.Token);
			var json = await response.Content.ReadAsStringAsync();
			response.EnsureSuccessStatusCode();

			InstaMedia mediaData = JsonConvert.DeserializeObject<InstaMedia>(json);
			CloudContents.Clear();
			foreach (InstaMediaData pic in mediaData.data)
			{
				byte[] byteThb = await GetThumbnail(pic.images.thumbnail.url);
				// A post without a caption gets an empty name, and standard_resolution becomes the
				// URL that DownloadItemAsync fetches later.
				CloudContent ic = new CloudContent
				{
					Type = ContentType.Photo,
					Name = pic.caption?.text ?? String.Empty,
					Id = pic.id,
					DownloadUrl = pic.images.standard_resolution.url,
					IsDownloadable = true,
					IconStream = new MemoryStream(byteThb)
				};
				CloudContents.Add(ic);
			}

			// When the response has no pagination object, the previously stored next URL is kept.
			if (mediaData.pagination != null)
			{
				_nextPageUrl = mediaData.pagination.next_url;
			}

			return CloudContents;
		}

		public Task<List<CloudContent>> GetContainersAsync(int pageSize)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns only the newly fetched page, while also appending each item to CloudContents;
		/// errors are logged and then rethrown to the caller.
		/// </summary>
		public async Task<List<CloudContent>> GetMoreItemsAsync()
		{
			List<CloudContent> moreItems = new List<CloudContent>();

			try
			{
				_cts = new CancellationTokenSource(_httpTimeout);
				HttpResponseMessage response = await _httpClient.GetAsync(_nextPageUrl, _cts.Token);
				var json = await response.Content.ReadAsStringAsync();
				response.EnsureSuccessStatusCode();

				InstaMedia mediaData = JsonConvert.DeserializeObject<InstaMedia>(json);
				foreach (InstaMediaData pic in mediaData.data)
				{
					byte[] byteThb = await GetThumbnail(pic.images.thumbnail.url);
					CloudContent ic = new CloudContent
					{
						Type = ContentType.Photo,
						Name = pic.caption?.text ?? String.Empty,
						Id = pic.id,
						DownloadUrl = pic.images.standard_resolution.url,
						IsDownloadable = true,
						IconStream = new MemoryStream(byteThb)
					};
					moreItems.Add(ic);
					CloudContents.Add(ic);
				}

				if (mediaData.pagination != null)
				{
					_nextPageUrl = mediaData.pagination.next_url;
				}
			}
			catch (Exception ex)
			{
				_logHelper?.LogException("GetMorePhotosAsync()", ex);
				throw ex;
			}

			return moreItems;
		}

		public async Task<byte[]> DownloadItemAsync(CloudContent item)
		{
			byte[] itemBytes = null;
			// An item with a null or empty DownloadUrl yields null instead of throwing; unlike the
			// other requests, this one passes no cancellation token.
			if (!string.IsNullOrEmpty(item.DownloadUrl))
			{
				HttpResponseMessage response = await _httpClient.GetAsync(item.DownloadUrl);
				Stream itemStream = await response.Content.ReadAsStreamAsync();
				response.EnsureSuccessStatusCode();
				// The response stream is copied into memory so the whole image is returned as a
				// single array.
				using (var memoryStream = new MemoryStream())
				{
					itemStream.CopyTo(memoryStream);
					itemBytes = memoryStream.ToArray();
				}
			}
			return itemBytes;
		}

		/// <summary>
		/// Returns the raw image bytes and shares _cts with the other requests, replacing it on
		/// every call.
		/// </summary>
		private async Task<byte[]> GetThumbnail(string url)
		{
			_cts = new CancellationTokenSource(_httpTimeout);
			HttpResponseMessage response = await _httpClient.GetAsync(url, _cts.Token);
			var json = await response.Content.ReadAsStringAsync();
			response.EnsureSuccessStatusCode();

			return await response.Content.ReadAsByteArrayAsync();
		}
	}

	public class InstaSelfCounts
	{
		[JsonProperty("media")]
		public string media { get; set; }

		[JsonProperty("follows")]
		public string follows { get; set; }

		[JsonProperty("followed_by")]
		public string followed_by { get; set; }
	}

	public class InstaSelfInfo
	{
		[JsonProperty("id")]
		public string id { get; set; }

		[JsonProperty("username")]
		public string username { get; set; }

		[JsonProperty("full_name")]
		public string full_name { get; set; }

		[JsonProperty("profile_picture")]
		public string profile_picture { get; set; }

		[JsonProperty("bio")]
		public string bio { get; set; }

		[JsonProperty("website")]
		public string website { get; set; }

		[JsonProperty("is_business")]
		public string is_business { get; set; }

		[JsonProperty("counts")]
		public InstaSelfCounts counts { get; set; }
	}

	/// <summary>
	/// "counts" is mapped both here and inside data, so whichever level the response uses gets
	/// filled.
	/// </summary>
	public class InstaSelfData
	{
		[JsonProperty("data")]
		public InstaSelfInfo data { get; set; }

		[JsonProperty("counts")]
		public InstaSelfCounts counts { get; set; }
	}

	public class InstaPagination
	{
		[JsonProperty("next_url")]
		public string next_url { get; set; }

		[JsonProperty("next_max_id")]
		public string next_max_id { get; set; }
	}

	public class InstaComments
	{
		[JsonProperty("count")]
		public int count { get; set; }
	}

	public class InstaFrom
	{
		[JsonProperty("username")]
		public string username { get; set; }

		[JsonProperty("full_name")]
		public string full_name { get; set; }

		[JsonProperty("type")]
		public string type { get; set; }

		[JsonProperty("id")]
		public string id { get; set; }
	}

	public class InstaLikes
	{
		[JsonProperty("count")]
		public int count { get; set; }
	}

	public class InstaCaption
	{
		[JsonProperty("created_time")]
		public string created_time { get; set; }

		[JsonProperty("text")]
		public string text { get; set; }

		[JsonProperty("from")]
		public InstaFrom from { get; set; }

		[JsonProperty("id")]
		public string id { get; set; }
	}


	public class InstaUser
	{
		[JsonProperty("username")]
		public string username { get; set; }

		[JsonProperty("profile_picture")]
		public string profile_picture { get; set; }

		[JsonProperty("id")]
		public string id { get; set; }
	}

	public class InstaLocation
	{
		[JsonProperty("latitude")]
		public string latitude { get; set; }

		[JsonProperty("longitude")]
		public string longitude { get; set; }

		[JsonProperty("id")]
		public string id { get; set; }

		[JsonProperty("street_address")]
		public string street_address { get; set; }

		[JsonProperty("name")]
		public string name { get; set; }
	}

	public class InstaImage
	{
		[JsonProperty("url")]
		public string url { get; set; }

		[JsonProperty("width")]
		public string width { get; set; }

		[JsonProperty("height")]
		public string height { get; set; }
	}

	/// <summary>
	/// Three sizes per post; only thumbnail and standard_resolution are read when building
	/// CloudContent items.
	/// </summary>
	public class InstaImages
	{
		[JsonProperty("low_resolution")]
		public InstaImage low_resolution { get; set; }

		[JsonProperty("thumbnail")]
		public InstaImage thumbnail { get; set; }

		[JsonProperty("standard_resolution")]
		public InstaImage standard_resolution { get; set; }
	}

	public class InstaUserInName
	{
		[JsonProperty("username")]
		public string username { get; set; }
	}

	public class InstaUserInPosition
	{
		[JsonProperty("x")]
		public double x { get; set; }

		[JsonProperty("y")]
		public double y { get; set; }
	}

	/// <summary>
	/// The JSON key "user" is read into the property named username, which holds an InstaUserInName
	/// object rather than a string.
	/// </summary>
	public class InstaUserInPhoto
	{
		[JsonProperty("user")]
		public InstaUserInName username { get; set; }

		[JsonProperty("position")]
		public InstaUserInPosition position { get; set; }
	}

	public class InstaMediaData
	{
		[JsonProperty("comments")]
		public InstaComments comments { get; set; }

		[JsonProperty("caption")]
		public InstaCaption caption { get; set; }

		[JsonProperty("likes")]
		public InstaLikes likes { get; set; }

		[JsonProperty("link")]
		public string link { get; set; }

		[JsonProperty("user")]
		public InstaUser user { get; set; }

		[JsonProperty("created_time")]
		public string created_time { get; set; }

		[JsonProperty("images")]
		public InstaImages images { get; set; }

		[JsonProperty("type")]
		public string type { get; set; }

		[JsonProperty("users_in_photo")]
		public List<InstaUserInPhoto> users_in_photo { get; set; }

		[JsonProperty("filter")]
		public string filter { get; set; }

		[JsonProperty("tags")]
		public List<string> tags { get; set; }

		[JsonProperty("id")]
		public string id { get; set; }

		[JsonProperty("location")]
		public InstaLocation location { get; set; }
	}

	/// <summary>
	/// One page of media: data holds the posts and pagination.next_url is the link that
	/// GetMoreItemsAsync follows next.
	/// </summary>
	public class InstaMedia
	{
		[JsonProperty("pagination")]
		public InstaPagination pagination { get; set; }

		[JsonProperty("data")]
		public List<InstaMediaData> data { get; set; }
	}
}
