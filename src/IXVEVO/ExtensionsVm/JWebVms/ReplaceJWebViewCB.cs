/*
 * A delegate that takes a JWebView and returns nothing.
 */
using IXVEVO.Jarvis.WebView;

namespace IXVEVO.ExtensionsVm.JWebVms
{
    public delegate void ReplaceJWebViewCB(JWebView jWebView);
}
