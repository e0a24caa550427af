/*
 * Hosts one web view that fills a 1024 by 700 view and loads the address given at construction.
 * The name passed in becomes the page's name.
 */
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using IXVEVO.Jarvis.WebView;

namespace Settings
{
    /// <summary>
    /// A page whose web view shows the page at an address.
    /// </summary>
    public class WebPageViewController : BaseViewController
    {
        private readonly string _address;

        public WebPageViewController(string name, string address)
        {
            _address = address;
            Name = name;
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            var webView = new JWebView(View.Bounds) { NameTag = "JWebRef" };
            View.AddSubview(webView);
            // The address is handed over only once, when the view loads. Showing another address
            // needs a new controller, because _address is readonly.
            webView.PageSource = _address;
        }
    }
}
