/*
 * Defines a resource module with the cloud queue resource ID, whose resources sit under a relative
 * localization path.
 */
using HPResourceInstance.Abstractions;

namespace CloudQueueResources.OSX
{
	public class CloudQueueResourceModule : ResourceModule
	{
		public CloudQueueResourceModule () : base (ResourceModuleId.CloudQueueResource)
		{
			RelativePath = ".Localization.Resources";
		}
	}
}
