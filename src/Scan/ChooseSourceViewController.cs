/*
 * Builds the page where the user picks a source for pages, and keeps it in step with the view
 * model. The constructor wires the Scan and Camera buttons to the view model's launch actions and
 * subscribes to its changes. LoadView lays out the buttons and the not-connected panel. Every
 * property change ends in Update, which reapplies the enabled and hidden states. Two first-launch
 * flags get their own handling on the way: one opens or closes the import tip sheet, and the other
 * raises a camera alert whose buttons answer back to the view model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.ScanCapture.ViewModels;
using IXVEVO.ExtensionsVm.SocialMedia;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace Scan
{
    /// <summary>
    /// Where the pages come from: the printer's scanner, the camera, a file or the file picker (a photo
    /// from the Mac or Google Photos). The not-connected notice shows while the view model asks for it;
    /// the import tip shows as a sheet the first time.
    /// </summary>
    public class ChooseSourceViewController : BaseViewController
    {
        private readonly ChooseSourceViewModel _vm;
        private readonly IResourceInstance _resources = ResourceModule.GetRegisteredInstance(ResourceModuleId.ScanCapture);
        private readonly NSButton _scan;
        private readonly NSButton _camera;
        private readonly NSView _notConnected = new NSView { Identifier = "NotConnected" };
        /// <summary>
        /// Holds the presented sheet so that it is shown at most once while it is up and can be
        /// dismissed later; null means no sheet is showing.
        /// </summary>
        private ImportIntroViewController _importTip;

        public ChooseSourceViewController(ChooseSourceViewModel vm)
        {
            _vm = vm;
            Name = _resources.GetString("ScanExtDisplayNameId");
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _scan = NSButton.CreateButton("Scan", _vm.LaunchScan);
            _camera = NSButton.CreateButton("Camera", _vm.LaunchCamera);
            // The subscription is made before the view loads. Update only touches the two buttons
            // and the notice panel, and these exist from construction on, so an early change finds
            // them in place.
            _vm.PropertyChanged += Vm_PropertyChanged;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_scan);
            View.AddSubview(_camera);
            View.AddSubview(NSButton.CreateButton("Import", _vm.LaunchImport));
            // The cloud button does not go through the view model: it raises a navigation to the
            // file picker page with the Scan context.
            View.AddSubview(NSButton.CreateButton("Photos from the cloud", () => RaiseNavigationCommandEvent(PageId.FilePickerIpp, SocialMediaContext.Scan)));
            _notConnected.AddSubview(new NSTextField { Identifier = "NotConnectedText", Editable = false, StringValue = _resources.GetString("NotConnected.Text") });
            _notConnected.AddSubview(NSButton.CreateButton(_resources.GetString("OK"), () => _vm.DeviceErrorOkCommand.Execute(null)));
            View.AddSubview(_notConnected);
            // Applies the current state once, because no change event may arrive before the page
            // shows.
            Update();
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            // After this, neither Update nor the tips follow the view model; the subscription is
            // made only in the constructor.
            _vm.PropertyChanged -= Vm_PropertyChanged;
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The import tip follows its flag both ways: true presents the sheet and false
            // dismisses it.
            if (e.PropertyName == nameof(ChooseSourceViewModel.ShowPageLiftFirstLaunch))
            {
                ShowImportTip(_vm.ShowPageLiftFirstLaunch);
            }
            else if (e.PropertyName == nameof(ChooseSourceViewModel.ShowCameraFirstLaunch) && _vm.ShowCameraFirstLaunch)
            {
                // The camera alert is built only when the flag turns true; a change to false just
                // falls through to Update. OK runs OkCommand, while Cancel clears the flag itself.
                var tip = new AlertArguments(AlertStyle.Information, "Camera", _vm.CameraFirstLaunchText);
                tip.AddButton(AlertButtonStyle.Primary, _resources.GetString("OK"), 1, callback: r => _vm.OkCommand.Execute(null));
                tip.AddButton(AlertButtonStyle.Secondary, _resources.GetString("Cancel"), 0, callback: r => _vm.ShowCameraFirstLaunch = false);
                // Posted to the main thread rather than shown from inside the change handler.
                BeginInvokeOnMainThread(() => DisplayAlert(tip));
            }
            // Runs for every property, including the two above, so the enabled states and the
            // notice always follow the view model.
            Update();
        }

        private void Update()
        {
            _scan.Enabled = _vm.ScanAvailable;
            _camera.Enabled = _vm.CameraAvailable;
            _notConnected.Hidden = !_vm.ShowNotConnected;
        }

        /// <summary>
        /// Shows or hides the import tip: Get Started goes on to the import, Cancel and Close only hide it.
        /// </summary>
        private void ShowImportTip(bool show)
        {
            // The null check keeps a second true from stacking another sheet; a false with no
            // sheet up does nothing.
            if (show && _importTip == null)
            {
                _importTip = new ImportIntroViewController();
                _importTip.ImportEvent = (s, e) => _vm.OkCommand.Execute(null);
                _importTip.CancelEvent = (s, e) => _vm.CancelCommand.Execute(null);
                _importTip.CloseEvent = (s, e) => _vm.CancelCommand.Execute(null);
                PresentViewControllerAsSheet(_importTip);
            }
            else if (!show && _importTip != null)
            {
                DismissViewController(_importTip);
                // Cleared so that the next true presents a fresh controller.
                _importTip = null;
            }
        }
    }
}
