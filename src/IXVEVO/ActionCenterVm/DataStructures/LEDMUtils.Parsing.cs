using System.Xml.Linq;

namespace IXVEVO.ActionCenterVm.DataStructures
{
	public partial class LEDMUtils
	{
		/// <summary>
		/// The LEDM document in the text, as the device operations read it.
		/// </summary>
		public static XDocument CreateLEDMDataFromString(string ledmDataString)
		{
			return XDocument.Parse(ledmDataString);
		}
	}
}
