/*
 * Shows the help center for the current user and printer from SupportInfoViewModel: the page
 * address, the printer's support address, a spinner while data loads and one button per help link.
 * Every PropertyChanged from the view model runs Refresh, which rewrites the labels and rebuilds
 * the link buttons. When ShowErrorModal turns true, it also shows an alert whose buttons report
 * the user's choice back through HandleErrorDialog. Clicked links either go back to the view model
 * or open through _sysUtils.Launcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionsVm.SupportVm;
using Newtonsoft.Json;

namespace Support
{
    /// <summary>
    /// Support: the help center's page for the user and printer with the links it holds (the virtual
    /// agent, Diagnose and Fix, the printer's support) and the printer's support address. The page's
    /// own links that call back into the program are followed here; the others open in the browser.
    /// Without the internet it offers to try again.
    /// </summary>
    public class SupportViewController : BaseViewController
    {
        private readonly SupportInfoViewModel _vm;
        private readonly NSTextField _page = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _supportAddress = NSTextField.CreateLabel(string.Empty);
        private readonly NSProgressIndicator _waiting = new NSProgressIndicator { Identifier = "Waiting", Indeterminate = true };
        private readonly NSView _links = new NSView { Identifier = "Links" };
        private readonly NSButton _supportWebsite;

        public SupportViewController(SupportInfoViewModel vm)
        {
            _vm = vm;
            Name = "Support";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _page.Identifier = "HelpCenter";
            _supportAddress.Identifier = "SupportAddress";
            _supportWebsite = NSButton.CreateButton("Support website", () => _vm.LaunchCommand.Execute());
            _vm.PropertyChanged += Vm_PropertyChanged;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_waiting);
            View.AddSubview(_page);
            View.AddSubview(_links);
            View.AddSubview(_supportAddress);
            View.AddSubview(_supportWebsite);
            View.AddSubview(NSButton.CreateButton("Printer software", async () => _sysUtils.Launcher.Launch(await _vm.GetSoftwareDownloadUrl())));
            // Refresh only touches controls created with the fields, so it can run before LoadView
            // too; calling it here shows whatever the view model already holds.
            Refresh();
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            if (!_vm.IsInternetConnected)
            {
                // This only asks the view model to handle the Error state; the alert below appears
                // only if the view model then raises ShowErrorModal as true.
                _vm.HandleErrorDialog(SupportInfoViewModel.ErrorState.Error);
            }
        }

        private async void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
            // The alert is shown only when ShowErrorModal changes to true, so the change back to
            // false made by a button callback refreshes the view without a second alert.
            if (e.PropertyName == nameof(SupportInfoViewModel.ShowErrorModal) && _vm.ShowErrorModal)
            {
                var alert = new AlertArguments(AlertStyle.Warning, _vm.ErrorTitleText, _vm.ErrorBodyText);
                AddErrorButton(alert, _vm.ShowRetryBtn, "Retry", SupportInfoViewModel.ErrorState.Retried);
                AddErrorButton(alert, _vm.ShowCancelBtn, "Cancel", SupportInfoViewModel.ErrorState.Cancel);
                // OK and Cancel both report ErrorState.Cancel and share one button tag, so the
                // view model gets the same state from either.
                AddErrorButton(alert, _vm.ShowOKBtn, "OK", SupportInfoViewModel.ErrorState.Cancel);
                await DisplayAlert(alert);
            }
        }

        private void AddErrorButton(AlertArguments alert, bool shown, string title, SupportInfoViewModel.ErrorState state)
        {
            if (shown)
            {
                alert.AddButton(AlertButtonStyle.Primary, title, (int)state, callback: result =>
                {
                    // The flag is cleared before the state is handled, so a Retry that fails again
                    // sets it from false to true, a fresh change that can show a new alert.
                    _vm.ShowErrorModal = false;
                    _vm.HandleErrorDialog(state);
                });
            }
        }

        private void Refresh()
        {
            _page.StringValue = _vm.PageUri?.ToString() ?? string.Empty;
            _supportAddress.StringValue = _vm.SupportUriString ?? string.Empty;
            _supportWebsite.Enabled = _vm.LaunchCommand.CanExecute();
            if (_vm.WaitingForData)
            {
                _waiting.StartAnimation(null);
            }
            else
            {
                _waiting.StopAnimation(null);
            }
            // The old link buttons are removed first so each Refresh rebuilds the set instead of
            // adding duplicates.
            foreach (var old in _links.Subviews)
            {
                old.RemoveFromSuperview();
            }
            // The links arrive as JSON in the hpSmartCustom query value, which ParseQueryString
            // URL-decodes. With no page address or no such value, no link buttons are made. Text
            // that isn't valid JSON makes DeserializeObject throw out of Refresh.
            var custom = _vm.PageUri == null ? null : HttpUtility.ParseQueryString(_vm.PageUri.Query)["hpSmartCustom"];
            var links = custom == null ? null : JsonConvert.DeserializeObject<HelpCenterJsonObject>(custom);
            // A link whose href is missing or empty gets no button; for example, JSON holding only
            // chatbotLink yields just the Virtual agent button.
            AddLink("Virtual agent", links?.chatbotLink?.href);
            AddLink("Diagnose and Fix", links?.psdrLink?.href);
            AddLink("Printer support", links?.printerSupport?.href);
        }

        private void AddLink(string title, string href)
        {
            if (string.IsNullOrEmpty(href))
            {
                return;
            }
            _links.AddSubview(NSButton.CreateButton(title, async () =>
            {
                // The prefix test is ordinal and case-sensitive. Help-center redirect addresses go
                // to the view model's HandleCallbackUri and anything else goes to the Launcher.
                if (href.StartsWith(CommonConventionsPerServer.Singleton.HELPCENTER_REDIRECT_URL, StringComparison.Ordinal))
                {
                    await _vm.HandleCallbackUri(href);
                }
                else
                {
                    _sysUtils.Launcher.Launch(href);
                }
            }));
        }
    }
}
