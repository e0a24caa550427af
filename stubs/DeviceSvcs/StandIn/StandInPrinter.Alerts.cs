// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the changes of a stand-in printer's alerts.
using System;
using System.Globalization;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        /// <summary>
        /// The number of the alert table, one more with each change of the alerts.
        /// </summary>
        public int AlertTableModificationNumber { get; private set; } = 1;

        /// <summary>
        /// Takes the alert off the printer and writes what happened to its event log.
        /// </summary>
        public void ClearAlert(StandInAlert alert, string what)
        {
            Alerts.Remove(alert);
            AlertTableModificationNumber++;
            EventLog.Add(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) + " " + what);
        }
    }
}
