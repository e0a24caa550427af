/*
 * Plain data types that Newtonsoft.Json fills from Google Photos and Google Drive JSON responses,
 * plus a small GoogleUser holder for a signed-in user's name, email and picture. Each JsonProperty
 * attribute ties a property to an exact JSON key, so renaming a C# property does not change which
 * value is read. The list wrappers hold one page of results together with the token or link a
 * caller sends back to fetch the next page. Counts and dimensions are kept as strings, so callers
 * parse them before doing arithmetic.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using IXVEVO.Jarvis.Logger;
using Newtonsoft.Json;
using SimpleAuth;
using SimpleAuth.Providers;

namespace HPCloudPhotos.PCL
{
	/// <summary>
	/// Holds display data for a user; the picture is carried as a stream rather than a byte array.
	/// </summary>
	public class GoogleUser
	{
		public string Name { get; set; }
		public string Email { get; set; }
		public System.IO.Stream Picture { get; set; }
	}

	/// <summary>
	/// One album entry; mediaItemsCount arrives as a string, so a value such as "12" must be parsed
	/// before it is used as a number.
	/// </summary>
	public class GooglePhotoAlbum
	{
		[JsonProperty("id")]
		public string id { get; set; }

		[JsonProperty("title")]
		public string title { get; set; }

		[JsonProperty("productUrl")]
		public string productUrl { get; set; }

		[JsonProperty("mediaItemsCount")]
		public string mediaItemsCount { get; set; }

		[JsonProperty("coverPhotoBaseUrl")]
		public string coverPhotoBaseUrl { get; set; }

		[JsonProperty("coverPhotoMediaItemId")]
		public string coverPhotoMediaItemId { get; set; }
	}

	/// <summary>
	/// If the response has no "albums" key, Newtonsoft leaves albums null rather than empty, so
	/// callers check for null before iterating.
	/// </summary>
	public class GooglePhotoAlbumsList
	{
		[JsonProperty("albums")]
		public List<GooglePhotoAlbum> albums { get; set; }
	}

	public class GooglePhoto
	{
		[JsonProperty("cameraMake")]
		public string cameraMake { get; set; }

		[JsonProperty("cameraModel")]
		public string cameraModel { get; set; }

		[JsonProperty("focalLength")]
		public string focalLength { get; set; }

		[JsonProperty("apertureFNumber")]
		public string apertureFNumber { get; set; }

		[JsonProperty("isoEquivalent")]
		public string isoEquivalent { get; set; }
	}

	/// <summary>
	/// Creation time, width and height stay strings; photo holds the camera details as a nested
	/// object.
	/// </summary>
	public class MediaMetaData
	{
		[JsonProperty("creationTime")]
		public string creationTime { get; set; }

		[JsonProperty("width")]
		public string width { get; set; }

		[JsonProperty("height")]
		public string height { get; set; }

		[JsonProperty("photo")]
		public GooglePhoto photo { get; set; }
	}
	/// <summary>
	/// One media item; baseUrl and productUrl are separate links, and camera details sit two levels
	/// down in mediaMetadata.photo.
	/// </summary>
	public class GooglePhotoMediaItem
	{
		[JsonProperty("id")]
		public string id { get; set; }

		[JsonProperty("productUrl")]
		public string productUrl { get; set; }

		[JsonProperty("baseUrl")]
		public string baseUrl { get; set; }

		[JsonProperty("mimeType")]
		public string mimeType { get; set; }

		[JsonProperty("mediaMetadata")]
		public MediaMetaData mediaMetadata { get; set; }

		[JsonProperty("filename")]
		public string filename { get; set; }
	}

	/// <summary>
	/// One page of media items; nextPageToken is the value a follow-up request passes to get the
	/// page after this one.
	/// </summary>
	public class GooglePhotoMediaItemsList
	{
		[JsonProperty("mediaItems")]
		public List<GooglePhotoMediaItem> mediaItems { get; set; }

		[JsonProperty("nextPageToken")]
		public string nextPageToken { get; set; }
	}

	public class GoogleDriveFileItem
	{
		[JsonProperty("kind")]
		public string kind { get; set; }

		[JsonProperty("id")]
		public string id { get; set; }

		[JsonProperty("name")]
		public string name { get; set; }

		[JsonProperty("mimeType")]
		public string mimeType { get; set; }
	}

	public class GoogleDriveFolderItem
	{
		[JsonProperty("kind")]
		public string kind { get; set; }

		[JsonProperty("id")]
		public string id { get; set; }

		[JsonProperty("title")]
		public string title { get; set; }

		[JsonProperty("thumbnailLink")]
		public string thumbnailLink { get; set; }

		[JsonProperty("downloadUrl")]
		public string downloadUrl { get; set; }

		[JsonProperty("mimeType")]
		public string mimeType { get; set; }
	}

	/// <summary>
	/// incompleteSearch is a bool, so a missing key deserializes to false instead of null.
	/// </summary>
	public class GoogleDriveFileItemsList
	{
		[JsonProperty("kind")]
		public string kind { get; set; }

		[JsonProperty("nextPageToken")]
		public string nextPageToken { get; set; }

		[JsonProperty("incompleteSearch")]
		public bool incompleteSearch { get; set; }

		[JsonProperty("files")]
		public List<GoogleDriveFileItem> files { get; set; }
	}

	public class GoogleDriveFolderChild
	{
		[JsonProperty("kind")]
		public string kind { get; set; }

		[JsonProperty("id")]
		public string id { get; set; }

		[JsonProperty("selfLink")]
		public string selfLink { get; set; }

		[JsonProperty("childLink")]
		public string childLink { get; set; }
	}

	/// <summary>
	/// A page of folder children; both nextPageToken and nextLink are kept, and each child in items
	/// carries its own selfLink and childLink.
	/// </summary>
	public class GoogleDriveFolderChildrenList
	{
		[JsonProperty("kind")]
		public string kind { get; set; }

		[JsonProperty("eTag")]
		public string eTag { get; set; }

		[JsonProperty("selfLink")]
		public string selfLink { get; set; }

		[JsonProperty("nextPageToken")]
		public string nextPageToken { get; set; }

		[JsonProperty("nextLink")]
		public string nextLink { get; set; }

		[JsonProperty("items")]
		public List<GoogleDriveFolderChild> items { get; set; }
	}


}
