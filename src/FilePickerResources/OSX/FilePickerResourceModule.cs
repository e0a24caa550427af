/*
 * Defines a resource module that hands its module id to the base class and sets a relative
 * resource path.
 */
using HPResourceInstance.Abstractions;

namespace FilePickerResources.OSX
{
	public class FilePickerResourceModule : ResourceModule
	{
		public FilePickerResourceModule() : base(ResourceModuleId.FilePickerResourceModule)
		{
			RelativePath = ".Localization.Resources";
		}
	}
}
