// Stand-in for macOS WebKit: a web view. LoadRequest fetches the page at the request's address with
// HttpClient and keeps its address and title (the stand-in screen shows both); "about:blank" is an empty
// page. The navigation delegate hears when the navigation starts and when it finishes, or fails: with the
// HTTP status as the error's code when the server answers with an error, with NSURLErrorCannotConnectToHost
// (-1004) when nothing answers and NSURLErrorUnsupportedURL (-1002) for an address it can't fetch. A load
// started meanwhile replaces the one before it. The page's links show as buttons inside the view; clicking
// one loads its address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using CoreGraphics;
using Foundation;
using AppKit;

namespace WebKit
{
    public class WKWebView : NSView
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private WKNavigation _current;
        private List<NSButton> _links = new List<NSButton>();

        public WKWebView(CGRect frame)
            : base(frame)
        {
        }

        public IWKNavigationDelegate NavigationDelegate { get; set; }

        public NSUrl Url { get; private set; }

        public string Title { get; private set; }

        public override string ScreenKind => "web";

        public override string ScreenText => string.IsNullOrEmpty(Title) ? Url?.AbsoluteString : $"{Url?.AbsoluteString} | {Title}";

        public WKNavigation LoadRequest(NSUrlRequest request)
        {
            var navigation = new WKNavigation();
            _current = navigation;
            Url = request.Url;
            Title = null;
            _links.ForEach(l => l.RemoveFromSuperview());
            NavigationDelegate?.DidStartProvisionalNavigation(this, navigation);
            Load(request.Url.AbsoluteString, navigation);
            return navigation;
        }

        private async void Load(string address, WKNavigation navigation)
        {
            string title = null;
            var links = new List<NSButton>();
            NSError error = null;
            if (address != "about:blank")
            {
                try
                {
                    using (var response = await Client.GetAsync(address))
                    {
                        var page = await response.Content.ReadAsStringAsync();
                        title = Regex.Match(page, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value.Trim();
                        links = Regex.Matches(page, "<a\\s[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            .Select(m => Link(new Uri(new Uri(address), WebUtility.HtmlDecode(m.Groups[1].Value)), WebUtility.HtmlDecode(m.Groups[2].Value).Trim())).ToList();
                        if (!response.IsSuccessStatusCode)
                        {
                            error = new NSError(new NSString("HTTP"), (int)response.StatusCode);
                        }
                    }
                }
                catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
                {
                    error = new NSError(new NSString("NSURLErrorDomain"), -1004);
                }
                catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is InvalidOperationException)
                {
                    error = new NSError(new NSString("NSURLErrorDomain"), -1002);
                }
            }
            if (navigation != _current)
            {
                return;
            }
            _current = null;
            Title = title;
            _links = links;
            _links.ForEach(AddSubview);
            if (error == null)
            {
                NavigationDelegate?.DidFinishNavigation(this, navigation);
            }
            else
            {
                NavigationDelegate?.DidFailProvisionalNavigation(this, navigation, error);
            }
        }

        private NSButton Link(Uri address, string text)
        {
            return NSButton.CreateButton(text, () => LoadRequest(new NSUrlRequest(new NSUrl(address.AbsoluteUri))));
        }
    }
}
