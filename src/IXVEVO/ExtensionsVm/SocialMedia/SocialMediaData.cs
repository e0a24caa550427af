/*
 * Pairs a picker source with its title and, once signed in, the cloud API that serves it.
 */
using HPCloudPhotos.PCL;

namespace IXVEVO.ExtensionsVm.SocialMedia
{
	public struct SocialMediaData
	{
		public SocialMediaItem Media;
		public string Title;
		public ICloudSource CloudApi;

		public SocialMediaData(SocialMediaItem media, string title)
		{
			Media = media;
			Title = title;
			CloudApi = null;
		}
	}
}
