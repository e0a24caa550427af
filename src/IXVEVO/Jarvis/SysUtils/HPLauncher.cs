/*
 * Opens a URI string with the macOS shared workspace and returns false only for a null or empty
 * string.
 */
using AppKit;
using Foundation;
using System;

namespace IXVEVO.Jarvis.SysUtils
{
    public class HPLauncher : IHPLauncher
    {

        bool IHPLauncher.Launch(string uri)
        {
            bool launched = false;

            if (!string.IsNullOrEmpty(uri))
            {
                // Strings that .NET rejects as URIs are percent-escaped as UTF-8 first, so a space
                // becomes %20 and NSUrl can parse the result.
                if (!Uri.IsWellFormedUriString(uri, UriKind.RelativeOrAbsolute))
                {
                    uri = new NSString(uri).CreateStringByAddingPercentEscapes(NSStringEncoding.UTF8).ToString();
                }

                NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(uri));
                launched = true;
            }

            return launched;
        }
    }
}
