/*
 * Declares a resource module whose constructor fixes its module id and relative path.
 */
using HPResourceInstance.Abstractions;

namespace ResetRegionResources.OSX

{
	public class ResetRegionResourcesModule : ResourceModule
	{
		public ResetRegionResourcesModule() : base(ResourceModuleId.DefaultResientPreferenceRegion)
		{
			RelativePath = ".Localization.Resources";
		}
	}
}
