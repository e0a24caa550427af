/*
 * Holds an app version as four public ushort fields, each 0 to 65535; being a struct, assignment
 * copies all four values.
 */
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.SolutionFinderService
{
    /// <summary>
    /// App version structure
    /// </summary>
	public struct AppVersion
	{
		public ushort Build;
		public ushort Major;
		public ushort Minor;
		public ushort Revision;
	}
}
