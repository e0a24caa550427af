using System;

namespace IXVEVO.Jarvis.WebView
{
    /// <summary>
    /// A navigation of a JWebView has started.
    /// </summary>
    public class JWebViewNavigationStartedEventArgs : EventArgs
    {
        public JWebViewNavigationStartedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }
}
