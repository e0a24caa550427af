/*
 * Declares a resource module that carries the SmartTasks id and a relative path to localization
 * resources.
 */
using HPResourceInstance.Abstractions;
 
namespace SmartTasksResources.OSX
{
		public class SmartTasksResourceModule : ResourceModule
		{
				public SmartTasksResourceModule () : base(ResourceModuleId.SmartTasks)
				{
						RelativePath = ".Localization.Resources";
				}
		}
}
