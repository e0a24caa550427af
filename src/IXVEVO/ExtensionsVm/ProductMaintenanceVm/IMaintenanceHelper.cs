/*
 * Contract for the object that carries one maintenance run: the current and previous
 * MaintenanceState, the current error, the job and session URIs, and Run to drive it, with the
 * device manager and logger it uses.
 */
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Definitions;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.ProductMaintenanceVm
{
	public interface IMaintenanceHelper 
	{
		IResourceInstance ResourceInstance { get; set; }
		ILogHelper Logger { get; set; }
		IDeviceManager DeviceManager { get; set; }

		MaintenanceState CurrentState { get; set; }
		MaintenanceState PreviousState { get; set; }
		StatusType CurrentError { get; set; }
		string CurrentJobUri { get; set; }
		string CurrentSessionUri { get; set; } 
		Task Run();
	}
	
}
