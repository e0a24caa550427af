using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using Gotham_Common;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.PrinterHomePageEwsVm;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Http;
using WebKit;

namespace Print
{
    /// <summary>
    /// The printer's web page: a web view on the EWS proxy, started for the printer while the page
    /// shows, which asks the printer at its address and keeps its files for when it does not answer.
    /// </summary>
    public class PrinterHomePageEwsViewController : BaseViewController
    {
        private readonly DeviceDataContract _device;
        private readonly IHttpProvider _httpProvider;
        private readonly WKWebView _web = new WKWebView(new CGRect(0, 0, 1024, 700)) { Identifier = "PrinterWebPage" };
        private EwsProxyServer _proxy;

        public PrinterHomePageEwsViewController(DeviceDataContract device, IHttpProvider httpProvider)
        {
            _device = device;
            _httpProvider = httpProvider;
            Name = device.DisplayName;
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_web);
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            _proxy = new EwsProxyServer(_device, AppDelegate.Logger, AppDelegate.FileSystem, _httpProvider);
            _web.LoadRequest(new NSUrlRequest(new NSUrl($"http://localhost:{EwsProxyServer.PROXYPORT}/")));
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            _proxy?.Dispose();
            _proxy = null;
        }
    }
}
