/*
 * Hosts a web page for either the cloud queue or the private pickup screen, chosen by ViewType
 * from the base controller. On each appearance it replaces the web view, builds a
 * CloudQueueViewModel with its own title bar, and in the callback passed to the view model's
 * Initialize refreshes the cookie banner and loads the matching URI. A ShowErrorModal change from
 * the view model opens a warning alert whose choice is passed back to the view model. Leaving the
 * cloud queue screen raises ReloadBottomTileCloudQueueEvent for its subscribers.
 */
using System;
using System.Collections.Generic;
using AppKit;
using HPResourceInstance.Abstractions;
using WebKit;
using IXVEVO.Jarvis.WebView;
using IXVEVO.ExtensionsVm.CloudQueue;
using IXVEVO.ExtensionViewModels.CommonUi;
using Foundation;
using IXVEVO.CoreVm;
using Gotham_Mac;
using Gotham_Common;
using Gotham_CustomControls;
using IXVEVO.Jarvis.Logger;

namespace PrintOnTheGo
{
    [Register("PrivatePickupViewController")]
    public class PrivatePickupViewController : BaseViewController
    {
        IResourceInstance _resourceInstance;
        CloudQueueViewModel _vm;
        JWebView _webView;

        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers does nothing; it is
        /// raised with a ReloadBottomTilesCloudQueueArgs, which carries no data.
        /// </summary>
        public event EventHandler<EventArgs> ReloadBottomTileCloudQueueEvent = (s, e) => { };
        public class ReloadBottomTilesCloudQueueArgs : EventArgs
        {
            public ReloadBottomTilesCloudQueueArgs()
            {
            }
        }

        #region Constructors

        // Called when created from unmanaged code
        public PrivatePickupViewController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PrivatePickupViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public PrivatePickupViewController() : base("NSView", NSBundle.MainBundle)
        {
            Initialize();
        }

        // Shared initialization code
        void Initialize()
        {

            // Get the right resources
            if (_resourceInstance == null)
            {
                // The resource instance is needed before ViewWillAppear reads the display names
                // from it.
                _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance((HPResourceInstance.Abstractions.ResourceModuleId)ResourceModuleId.FileShareExtension);
            }

            // Set toolbar buttons
            ToolbarItems = new List<ToolbarItem>() {
                ToolbarItem.Navigation,
                ToolbarItem.Home,
                ToolbarItem.CustomSpace,
                ToolbarItem.NSToolbarFlexibleSpaceItem,
                ToolbarItem.Title,
                ToolbarItem.NSToolbarFlexibleSpaceItem,
                ToolbarItem.NSToolbarSpaceItem,
                ToolbarItem.NSToolbarSpaceItem,
                ToolbarItem.NSToolbarSpaceItem,
                ToolbarItem.NSToolbarSpaceItem,
                ToolbarItem.NSToolbarSpaceItem,
            };
        }

        #endregion

        #region Override Methods

        public override void ViewWillAppear()
        {
            // Only the cloud queue type gets the extension display name; private pickup and any
            // other type get the private pickup name.
            if (ViewType == HPResource.SwitchExtension.JarvisBandedDisplayType.JarvisCloudQueue)
            {
                Name = _resourceInstance.GetString("CloudQueueExtDisplayNameId");
            }
            else
            {
                Name = _resourceInstance.GetString("CloudQueuePrivatePickupNameResId");
            }
        }

        /// <summary>
        /// A new web view and a new view model are created on every appearance. The previous web
        /// view is removed, but view models are not unsubscribed here, so showing the screen again stacks them.
        /// </summary>
        public override void ViewDidAppear()
        {
            base.ViewDidAppear();

            // Initialize and setup the webview
            _webView?.RemoveFromSuperview();
            JWebView webView = new JWebView(View.Bounds);
            _webView = webView;
            webView.NameTag = "JWebRef";
            webView.EnforceNavigationWhitelist = false;
            webView.NavigationCompleted += (sender, args) => { };
            View.AddSubview(webView);

            // Initialize view model
            var titleBar = new MacShellTitleBar();
            // Only back navigation to the AkitaWelcome page is forwarded through
            // RaiseNavigationCommandEvent; other pages raised by the title bar are ignored here.
            titleBar.NavigationEvent += (object sender, MacShellTitleBar.NavigationEventArgs e) =>
            {
                // If a title bar back btn was pressed -> check if we want to handle it
                if (e.Page == PageId.AkitaWelcome)
                {
                    RaiseNavigationCommandEvent(e.Page);
                }
            };
            _vm = new CloudQueueViewModel(titleBar, _deviceManager, null, _logHelper);
            _vm.PropertyChanged += VM_PropertyChanged;

            // The callback uses the local webView captured in this appearance, not the _webView
            // field, so it loads into the view created here, and PageSource is set only after the
            // cookie banner update has been awaited.
            _vm?.Initialize(async () =>
            {
                // Unlike ViewWillAppear, the test here is for private pickup: that type loads
                // PrivatePickupUri, and every other type, cloud queue included, loads
                // CloudQueueUri.
                var usePpUrl = ViewType == HPResource.SwitchExtension.JarvisBandedDisplayType.JarvisPrivatePickup;
                var uri = usePpUrl ? _vm.PrivatePickupUri : _vm.CloudQueueUri;
                await Utilities.CheckAndUpdateCookieBanner(uri, _sysUtils, _appSettings, _logHelper);
                webView.PageSource = uri;
            });
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();

            // Only the cloud queue screen asks subscribers to reload the bottom tile when it
            // disappears.
            if (ViewType == HPResource.SwitchExtension.JarvisBandedDisplayType.JarvisCloudQueue)
                ReloadBottomTileCloudQueueResponse();
        }

        /// <summary>
        /// async void, so the property notification returns at the first await, and the log line is
        /// written only after the alert closes and any chosen handler finishes. Only ShowErrorModal
        /// is handled; any other property logs its name followed by "Not handled!".
        /// </summary>
        async void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var propName = e.PropertyName;
            var msg = $"PrivatePickupViewController Property hit... {propName} : ";

            switch (propName)
            {
                case "ShowErrorModal":
                    // Appending the bool gives text such as "PrivatePickupViewController Property
                    // hit... ShowErrorModal : True".
                    msg += _vm.ShowErrorModal;

                    if (_vm.ShowErrorModal)
                    {
                        // Buttons are tagged 1 for try again, 2 for cancel and 3 for network
                        // settings; the tag comes back as result.Value.
                        var args = new AlertArguments(AlertStyle.Warning,
                                                      _vm.ErrorTitleText,
                                                      _vm.ErrorBodyText);
                        args.AddButton(AlertButtonStyle.Primary, _vm.TryAgainBtn,
                                       1,
                                       true, true);
                        args.AddButton(AlertButtonStyle.Secondary, _vm.CancelBtn,
                                       2,
                                       true, true);

                        // The network button's label comes from the offline network resources when
                        // that module is registered, otherwise from the view model's
                        // ChangeNetworkBtn text; both variants open the Network pane of System
                        // Preferences from their own callback.
                        var networkPrefs = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(ResourceModuleId.NetworkOfflineExtension);

                        if(networkPrefs != null)
                        {
                            args.AddButton(AlertButtonStyle.Secondary,
                                                        networkPrefs.GetString("Network_Mac"),
                                                        3, true, false,
                                                        (obj) =>
                                                        {
                                                            SysPrefsAppUtils.LaunchMacOSSystemPreferencesWithPane(SysPrefsAppUtils.SysPrefsPanes.Network);
                                                        });
                        }
                        else
                        {
                            args.AddButton(AlertButtonStyle.Secondary, _vm.ChangeNetworkBtn,
                                                        3, true, false,
                                                        (obj) =>
                                                        {
                                                            SysPrefsAppUtils.LaunchMacOSSystemPreferencesWithPane(SysPrefsAppUtils.SysPrefsPanes.Network);
                                                        });
                        }

                        var result = await DisplayAlert(args);

                        // A null result or tag 3 calls neither handler; the network button acts
                        // only through its callback.
                        if (result != null)
                        {
                            if (result.Value == 1)
                                await _vm.TryAgainHandler();
                            else if (result.Value == 2)
                                await _vm.CancelHandler();
                        }
                    }
                    break;
                default:
                    msg += "Not handled!";
                    break;
            }

            BaseViewController._logHelper?.LogInfo(LogLevel.Info, msg);
        }

        public void ReloadBottomTileCloudQueueResponse()
        {
            ReloadBottomTileCloudQueueEvent?.Invoke(this, new ReloadBottomTilesCloudQueueArgs());
        }

        #endregion
    }
}
