using System;
using System.Net;

namespace IXVEVO.Jarvis.WebView
{
    /// <summary>
    /// A navigation of a JWebView has ended: the page loaded, or the HTTP status it failed with (0
    /// when nothing answered).
    /// </summary>
    public class JWebViewNavigationCompletedEventArgs : EventArgs
    {
        public JWebViewNavigationCompletedEventArgs(Uri uri, HttpStatusCode errorStatus, bool isSuccess)
        {
            Uri = uri;
            ErrorStatus = errorStatus;
            IsSuccess = isSuccess;
        }

        public Uri Uri { get; }

        public HttpStatusCode ErrorStatus { get; }

        public bool IsSuccess { get; }
    }
}
