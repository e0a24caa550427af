using System.Collections.Generic;
using System.ComponentModel;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.ConnectAnywhereVm;
using IXVEVO.ExtensionsVm.OwsContentVm;

namespace Settings
{
    /// <summary>
    /// Enable Web Services: runs the selected printer's online setup as soon as it shows, with the
    /// page of the setup's web frame while the setup shows one; the page goes back when the setup
    /// ends. Cancel declines the account offer while the sign-in offer shows.
    /// </summary>
    public class EnableWebServicesViewController : BaseViewController
    {
        private readonly CAEnableWebServicesVm _vm;
        private readonly NSTextField _status = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _webFrame = NSTextField.CreateLabel(string.Empty);

        public EnableWebServicesViewController(CAEnableWebServicesVm vm)
        {
            _vm = vm;
            Name = ResourceModule.GetRegisteredInstance(ResourceModuleId.Default).GetString("CAEnableWebServicesDisplayNameId");
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _status.Identifier = "Status";
            _webFrame.Identifier = "WebFrame";
            _webFrame.Hidden = true;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_status);
            View.AddSubview(_webFrame);
            View.AddSubview(NSButton.CreateButton("Cancel", _vm.CancelButtonHandler));
        }

        /// <summary>
        /// The setup starts once the page is shown, since it may go back at once.
        /// </summary>
        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            BeginInvokeOnMainThread(RunSetup);
        }

        private async void RunSetup()
        {
            var content = _vm.OwsContentVm;
            if (content != null)
            {
                content.PropertyChanged += Content_PropertyChanged;
            }
            _status.StringValue = "Setting up web services";
            await _vm.Initialize();
            if (content != null)
            {
                content.PropertyChanged -= Content_PropertyChanged;
            }
        }

        private void Content_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var content = (OwsWebContentVm)sender;
            InvokeOnMainThread(() =>
            {
                _webFrame.StringValue = content.NavigateUri ?? string.Empty;
                _webFrame.Hidden = !content.ShowWebFrame;
            });
        }
    }
}
