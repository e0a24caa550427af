/*
 * A list row that holds a description, two image strings, a ShowPrimary flag and a text colour. It
 * starts with ShowPrimary true and TextColor "Black"; only those two properties raise change
 * notifications.
 */
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.InternalPrintVm
{
	public class ReportItem : BindableBase
	{
		public ReportItem(string description, string primaryImage, string secondaryImage)
		{
			Description = description;
			PrimaryImage = primaryImage;
			SecondaryImage = secondaryImage;
			ShowPrimary = true;
			TextColor = "Black";
		}
		private bool _showPrimary;
		public bool ShowPrimary
		{
			get { return _showPrimary; }
			set { SetProperty(ref _showPrimary, value); }
		}
		/// <summary>
		/// These are plain auto-properties, so bound views are not notified if they change after
		/// construction.
		/// </summary>
		public string Description { get; set; }
		public string PrimaryImage { get; set; }
		public string SecondaryImage { get; set; }
		private string _textColor;
		public string TextColor
		{
			get { return _textColor; }
			set { SetProperty(ref _textColor,value); }
		}
	}
}
