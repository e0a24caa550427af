/*
 * Shows the view model's page in a web view and follows later changes to its address. Once the
 * view appears, it loops over the view model's error dialog. Each pass shows an alert built from
 * the current error texts, awaits the answer and hands it back to the view model. The loop stops
 * when the view model reports no active dialog.
 */
using System.Collections.Generic;
using System.ComponentModel;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.JWebVms;
using IXVEVO.Jarvis.WebView;

namespace Settings
{
    /// <summary>
    /// A portal page, for a view model that Init has started: its web view shows the view model's
    /// JWebPageUri; without the internet the view model's dialog shows until it is answered with
    /// Cancel or with a Retry that finds the internet back.
    /// </summary>
    public class JWebPageViewController : BaseViewController
    {
        private readonly HpJWebVmBase _vm;
        private JWebView _webView;

        public JWebPageViewController(HpJWebVmBase vm)
        {
            _vm = vm;
            Name = vm.Title;
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _vm.PropertyChanged += VM_PropertyChanged;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            // The web view fills the view's bounds and gets its first address right after it is
            // added.
            _webView = new JWebView(View.Bounds) { NameTag = "JWebRef", EnforceNavigationWhitelist = false };
            View.AddSubview(_webView);
            _webView.PageSource = _vm.JWebPageUri;
        }

        public override async void ViewDidAppear()
        {
            base.ViewDidAppear();
            var resources = ResourceModule.GetRegisteredInstance(ResourceModuleId.JWebViews);
            // The loop ends only once handling the answer has set the dialog back to None. A Retry
            // that still finds no connection therefore shows the alert again, with the texts read
            // afresh.
            while (_vm.ActiveModalDlg != HpJWebVmBase.ErrorModalDlg.None)
            {
                var args = new AlertArguments(AlertStyle.Warning, _vm.ErrorTitleText, _vm.ErrorBodyText);
                if (_vm.ShowRetryBtn)
                {
                    // Retry is added only when the view model allows it. Button tags are the
                    // response enum values, so the result casts straight back.
                    args.AddButton(AlertButtonStyle.Primary, resources.GetString("RetryBtn.Content"), (int)HpJWebVmBase.ErrorModalDlgResponse.Retry);
                }
                args.AddButton(AlertButtonStyle.Secondary, resources.GetString("CancelBtn.Content"), (int)HpJWebVmBase.ErrorModalDlgResponse.Cancel);
                var result = await DisplayAlert(args);
                // A null result is handled as Cancel.
                await _vm.HandleErrorModalDlgResponse(result == null ? HpJWebVmBase.ErrorModalDlgResponse.Cancel : (HpJWebVmBase.ErrorModalDlgResponse)result.Value);
            }
        }

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HpJWebVmBase.JWebPageUri))
            {
                // A changed address reloads the web view with the new page.
                _webView.PageSource = _vm.JWebPageUri;
            }
        }
    }
}
