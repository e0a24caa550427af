using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.OobeSetup;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;

namespace Oobe
{
    /// <summary>
    /// The printer setup wizard: shows one setup page with the wizard's buttons below it, Back
    /// (left), Continue (right) and Cancel, and passes their clicks to the page. A run of the wizard
    /// is one session: its id and the arguments every page starts from stay until the next run.
    /// </summary>
    public class OobeWizardViewController : BaseViewController
    {
        private readonly IResourceInstance _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);
        private readonly OobeViewController _page;

        public OobeWizardViewController(OobeViewController page)
        {
            _page = page;
            page.Wizard = this;
            AddChildViewController(page);
            Name = _resourceInstance.GetString("OobeSetup");
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Title };
            WizardLeftButton = NSButton.CreateButton(_resourceInstance.GetString("Back.Content"), () => _page.HandleLeftButtonClick(this, EventArgs.Empty));
            WizardLeftButton.Identifier = nameof(WizardLeftButton);
            WizardLeftButton.Hidden = true;
            WizardRightButton = NSButton.CreateButton(_resourceInstance.GetString("Continue.Content"), () => _page.HandleRightButtonClick(this, EventArgs.Empty));
            WizardRightButton.Identifier = nameof(WizardRightButton);
            WizardHomeButton = NSButton.CreateButton(_resourceInstance.GetString("Cancel.Content"), () => _page.HandleHomeButtonClick(this, EventArgs.Empty));
            WizardHomeButton.Identifier = nameof(WizardHomeButton);
        }

        private static Guid _session;
        private static OobeExtCommandEventArgs _commandArgs;

        /// <summary>
        /// The run of the wizard now; a page starts anew (FirstTimeInit) once in each.
        /// </summary>
        public Guid OobeSession => _session;

        /// <summary>
        /// The arguments of the run, with its setup helper.
        /// </summary>
        public OobeExtCommandEventArgs OobeCommandArgs => _commandArgs;

        /// <summary>
        /// The arguments of the run now, null before the first.
        /// </summary>
        public static OobeExtCommandEventArgs SessionArgs => _commandArgs;

        public NSButton WizardLeftButton { get; }

        public NSButton WizardRightButton { get; }

        public NSButton WizardHomeButton { get; }

        public string LeftButtonText
        {
            get { return WizardLeftButton.Title; }
            set { WizardLeftButton.Title = value; }
        }

        public string RightButtonText
        {
            get { return WizardRightButton.Title; }
            set { WizardRightButton.Title = value; }
        }

        public bool LeftButtonVisible
        {
            get { return !WizardLeftButton.Hidden; }
            set { WizardLeftButton.Hidden = !value; }
        }

        public bool RightButtonVisible
        {
            get { return !WizardRightButton.Hidden; }
            set { WizardRightButton.Hidden = !value; }
        }

        /// <summary>
        /// Starts a run of the wizard with these arguments.
        /// </summary>
        public static void StartSession(OobeExtCommandEventArgs args)
        {
            _session = Guid.NewGuid();
            _commandArgs = args;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_page.View);
            View.AddSubview(WizardLeftButton);
            View.AddSubview(WizardRightButton);
            View.AddSubview(WizardHomeButton);
        }

        /// <summary>
        /// Asks whether to leave the setup; a printer connected but not installed can be installed
        /// instead. The page gets the answer.
        /// </summary>
        public async void DisplayCancelConfirmation(CancelPageViewModel vm)
        {
            var install = vm.IsManualInstallNeeded;
            var alert = new AlertArguments(AlertStyle.Warning, _resourceInstance.GetString("CancelSetup_Title"),
                _resourceInstance.GetString(install ? "CancelSetupInstall_Body" : "CancelSetup_Body"));
            alert.AddButton(AlertButtonStyle.Primary, _resourceInstance.GetString("Exit"), (int)ConfirmCancelResponse.Ok);
            if (install)
            {
                alert.AddButton(AlertButtonStyle.Secondary, _resourceInstance.GetString("MacPrintInstallNow"), (int)ConfirmCancelResponse.Install);
            }
            alert.AddButton(AlertButtonStyle.Secondary, _resourceInstance.GetString("Continue.Content"), (int)ConfirmCancelResponse.Cancel, isCancelResponse: true);
            var answer = await DisplayAlert(alert);
            _page.HandleConfirmCancelClick(this, new ConfirmCancelArgs(answer == null ? ConfirmCancelResponse.Dismiss : (ConfirmCancelResponse)answer.Value));
        }
    }
}
