// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the network services a printer announces.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class NetAppsInfo
    {
        /// <summary>
        /// The name the printer announces over Bonjour.
        /// </summary>
        public string BonjourName { get; set; }
    }
}
