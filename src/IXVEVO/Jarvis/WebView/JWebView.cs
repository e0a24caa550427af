using System;
using System.Net;
using CoreGraphics;
using Foundation;
using WebKit;

namespace IXVEVO.Jarvis.WebView
{
    /// <summary>
    /// The program's web view: shows the page at PageSource and tells when a navigation starts and
    /// when it completes, successfully or with the error it met.
    /// </summary>
    public class JWebView : WKWebView, IWKNavigationDelegate
    {
        private string _pageSource;

        public JWebView(CGRect frame)
            : base(frame)
        {
            NavigationDelegate = this;
        }

        public event Action<JWebView, JWebViewNavigationStartedEventArgs> NavigationStarted;

        public event Action<JWebView, JWebViewNavigationCompletedEventArgs> NavigationCompleted;

        /// <summary>
        /// The name the page's controller knows the web view by; the view's identifier.
        /// </summary>
        public string NameTag
        {
            get { return Identifier; }
            set { Identifier = value; }
        }

        public bool EnforceNavigationWhitelist { get; set; }

        /// <summary>
        /// The address of the page shown; setting it loads that page (null or empty loads nothing).
        /// </summary>
        public string PageSource
        {
            get { return _pageSource; }
            set
            {
                _pageSource = value;
                if (!string.IsNullOrEmpty(value))
                {
                    LoadRequest(new NSUrlRequest(new NSUrl(value)));
                }
            }
        }

        public void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation)
        {
            NavigationStarted?.Invoke(this, new JWebViewNavigationStartedEventArgs(new Uri(Url.AbsoluteString)));
        }

        public void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
            NavigationCompleted?.Invoke(this, new JWebViewNavigationCompletedEventArgs(new Uri(Url.AbsoluteString), HttpStatusCode.OK, true));
        }

        /// <summary>
        /// An HTTP error gives its status; no answer at all gives status 0.
        /// </summary>
        public void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
            var status = error.Code > 0 ? (HttpStatusCode)(int)error.Code : 0;
            NavigationCompleted?.Invoke(this, new JWebViewNavigationCompletedEventArgs(new Uri(Url.AbsoluteString), status, false));
        }
    }
}
