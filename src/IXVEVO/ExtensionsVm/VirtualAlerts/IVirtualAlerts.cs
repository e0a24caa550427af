/*
 * Defines message and action kinds for alert promotion checks, and a contract that takes system
 * information for initialization and returns an integer from a promotion check.
 */
using System.Threading.Tasks;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Logger;
using IXVEVO.OwsCommunication;

namespace IXVEVO.ExtensionsVm.VirtualAlerts
{
	public enum MessageType
	{
		All,
		New,
		Counted,
		Listed,
		Read,
		Unread
	}

    public enum ActionType
	{
		PrinterSelected,
		SuppliesSelected
	}

	public interface IVirtualAlerts
	{
	    void InitializeVirtualAlertsViewModelVm(IXVEVO.Jarvis.SysUtils.ISystemInfo systemInfo);
        Task<int> CheckForPromotions(MessageType msgType, ActionType actionType, bool sendLedmData = false);
	}


}
