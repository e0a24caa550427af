/*
 * Shows a single checkbox for the personal data opt-in, backed by
 * DataTransmissionOptInPageViewModel. After the page appears, Load reads the saved choice into the
 * checkbox. Every toggle passes the new state to the view model to save, with no separate confirm
 * step.
 */
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using IXVEVO.ExtensionsVm.PrinterControlContentVm;

namespace Agreements
{
    /// <summary>
    /// The personal data opt-in: whether the printer's details go with its registration; turning it on or
    /// off saves it at once.
    /// </summary>
    public class DataTransmissionOptInViewController : BaseViewController
    {
        private readonly DataTransmissionOptInPageViewModel _vm;
        private readonly NSButton _personalData;

        public DataTransmissionOptInViewController(DataTransmissionOptInPageViewModel vm)
        {
            _vm = vm;
            Name = "Personal data";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _personalData = NSButton.CreateCheckbox("Send my printer's details with its registration", PersonalDataChanged);
            _personalData.Identifier = "PersonalData";
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_personalData);
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            BeginInvokeOnMainThread(Load);
        }

        private async void Load()
        {
            // The read is asynchronous, so until it completes the box shows its default state
            // rather than the saved one.
            _personalData.State = await _vm.IsPiiDataTransmissionOptedIn() ? NSCellStateValue.On : NSCellStateValue.Off;
        }

        private async void PersonalDataChanged()
        {
            // A mixed state counts as not opted in.
            await _vm.SavePiiDataTransmissionOptinSetting(_personalData.State == NSCellStateValue.On);
        }
    }
}
