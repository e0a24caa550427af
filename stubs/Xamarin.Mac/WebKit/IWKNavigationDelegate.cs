// Stand-in for macOS WebKit: what a web view tells of its navigations.
using Foundation;

namespace WebKit
{
    public interface IWKNavigationDelegate
    {
        void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation);

        void DidFinishNavigation(WKWebView webView, WKNavigation navigation);

        void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error);
    }
}
