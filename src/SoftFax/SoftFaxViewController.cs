/*
 * Hosts the fax flow in a web view and mirrors the view model into it. LoadView builds the view
 * and applies the current page and busy state. From ViewWillAppear to ViewWillDisappear, every
 * view model change is replayed on the main thread through Update. Update sends a property name to
 * the web view, the busy indicator or one of the modal entries; each entry pairs a flag read with
 * the alert it opens. Navigations to the callback address go to the view model, and a failed one
 * puts back the last page that loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionsVm.SoftFax;
using IXVEVO.Jarvis.WebView;

namespace SoftFax
{
    /// <summary>
    /// The fax page: its web view shows the view model's NavigateUri and hands each navigation to the
    /// fax callback address to ProcessSoftFaxCallback, then shows the page it showed before. A busy indicator
    /// shows while the view model waits for data, its modals as alerts whose buttons run its handlers.
    /// </summary>
    public class SoftFaxViewController : BaseViewController
    {
        private readonly SoftFaxMainViewModel _vm;
        private readonly IResourceInstance _resources = ResourceModule.GetRegisteredInstance(ResourceModuleId.SoftFax);
        private readonly NSProgressIndicator _busy = new NSProgressIndicator { Identifier = "Busy" };
        /// <summary>
        /// Keyed by view model property name. Shown reads the flag at call time, so a modal opens
        /// only if its flag is still set when Update runs.
        /// </summary>
        private readonly Dictionary<string, (Func<bool> Shown, Action Show)> _modals;
        private JWebView _webView;
        /// <summary>
        /// The page the web view showed last.
        /// </summary>
        private string _shown;

        public SoftFaxViewController(SoftFaxMainViewModel vm)
        {
            _vm = vm;
            Name = vm.Title;
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            (string, Action) retry = ("Retry", async () => await _vm.RetryHandler());
            (string, Action) retrySignIn = ("Retry", async () => await _vm.RetrySignInHandler());
            (string, Action) goBack = ("Cancel", _vm.GoBackHandler);
            (string, Action) ok = ("OK", _vm.ResetFlags);
            // Both Retry buttons start their async handler without waiting for it. The upload
            // errors' Cancel and OK only reset the flags, while the other Cancel and OK buttons go
            // back.
            _modals = new Dictionary<string, (Func<bool>, Action)>
            {
                [nameof(vm.ShowSignInAgain)] = (() => _vm.ShowSignInAgain, () => Modal("SoftFaxSignInAgainTitle", "SoftFaxSignInAgainText", retrySignIn, goBack)),
                [nameof(vm.ShowSignInErrorModal)] = (() => _vm.ShowSignInErrorModal, () => Modal("Error_Title", "ErrorSignInMsg", retrySignIn, goBack)),
                [nameof(vm.ShowTimeCheckError)] = (() => _vm.ShowTimeCheckError, () => Modal("Error_Title", "ErrorTimeCheckMsg", ("OK", _vm.GoBackHandler))),
                [nameof(vm.ShowInternetConnectedError)] = (() => _vm.ShowInternetConnectedError, () => Modal("ErrorInternetTitle.Text", "SoftFaxNoInternetText", retry, goBack)),
                [nameof(vm.ShowErrorRecoverableModal)] = (() => _vm.ShowErrorRecoverableModal, () => Modal("Error_Title", "SoftFaxErrorRetryText", retry, goBack)),
                [nameof(vm.ShowErrorUnrecoverableModal)] = (() => _vm.ShowErrorUnrecoverableModal, () => Modal("Error_Title", "ErrorGenericNoRetryMsg", ("OK", _vm.GoBackHandler))),
                [nameof(vm.ShowErrorUploadingRecoverableModal)] = (() => _vm.ShowErrorUploadingRecoverableModal, () => Modal("Error_Title", "SoftFaxUploadRetryText", retry, ("Cancel", _vm.ResetFlags))),
                [nameof(vm.ShowErrorUploadingUnrecoverableModal)] = (() => _vm.ShowErrorUploadingUnrecoverableModal, () => Modal("Error_Title", "SoftFaxUploadFailedText", ok))
            };
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            _busy.StartAnimation(this);
            View.AddSubview(_busy);
            _webView = new JWebView(View.Bounds) { NameTag = "SoftFax", EnforceNavigationWhitelist = false };
            // Checked when a navigation starts, so the callback reaches the view model whether or
            // not the load then succeeds.
            _webView.NavigationStarted += (webView, args) =>
            {
                if (IsCallback(args.Uri))
                {
                    _vm.ProcessSoftFaxCallback(args.Uri);
                }
            };
            _webView.NavigationCompleted += (webView, args) =>
            {
                // Only successful loads are remembered, so after a failed navigation to the
                // callback address the view returns to a page that did load, or to NavigateUri if
                // none has loaded yet.
                if (args.IsSuccess)
                {
                    _shown = args.Uri.AbsoluteUri;
                }
                else if (IsCallback(args.Uri))
                {
                    webView.PageSource = _shown ?? _vm.NavigateUri;
                }
            };
            View.AddSubview(_webView);
            // PropertyChanged is only subscribed in ViewWillAppear, so the current page and busy
            // state are applied here directly.
            Update(nameof(_vm.NavigateUri));
            Update(nameof(_vm.WaitingForData));
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            _vm.PropertyChanged += VM_PropertyChanged;
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Modal flags set before the view appeared raised no handled change, so each one is
            // checked once now. The foreach variable is fresh per iteration, so each queued call
            // keeps its own name.
            foreach (var name in _modals.Keys)
            {
                BeginInvokeOnMainThread(() => Update(name));
            }
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            _vm.PropertyChanged -= VM_PropertyChanged;
        }

        private static bool IsCallback(Uri uri)
        {
            // This is a case-insensitive prefix match on the whole absolute URI, so any path or
            // query after the callback address still counts as the callback.
            return uri.AbsoluteUri.StartsWith(CommonConventionsPerServer.Singleton.SOFTFAX_REDIRECT_URL, StringComparison.OrdinalIgnoreCase);
        }

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The view model changes some of them off the main thread; a modal shows once its step is done.
            BeginInvokeOnMainThread(() => Update(e.PropertyName));
        }

        private void Update(string property)
        {
            if (property == nameof(_vm.NavigateUri))
            {
                _webView.PageSource = _vm.NavigateUri;
            }
            else if (property == nameof(_vm.WaitingForData))
            {
                _busy.Hidden = !_vm.WaitingForData;
            }
            else if (_modals.TryGetValue(property, out var modal) && modal.Shown())
            {
                modal.Show();
            }
        }

        /// <summary>
        /// An alert whose buttons (their titles by resource id) run the handlers.
        /// </summary>
        private void Modal(string titleId, string textId, params (string TitleId, Action Handler)[] buttons)
        {
            var alert = new AlertArguments(AlertStyle.Warning, _resources.GetString(titleId), _resources.GetString(textId));
            foreach (var button in buttons)
            {
                // The first button is Primary and the rest are Secondary. Each button's result is
                // its position (for retry then goBack, Retry is 0 and Cancel is 1), but the
                // callback ignores the result and runs the handler captured for that button.
                alert.AddButton(alert.Buttons.Count == 0 ? AlertButtonStyle.Primary : AlertButtonStyle.Secondary, _resources.GetString(button.TitleId), alert.Buttons.Count,
                    callback: result => button.Handler());
            }
            DisplayAlert(alert);
        }
    }
}
