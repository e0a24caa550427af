// Stand-in for the vendor's sign-in service (IXVEVO.Jarvis.Auth): the authorization service behind the logon
// service, whose endpoint here is the sign-in prompt on the stand-in screen (always there), and the sign-in
// pages of other services the user is sent to. There is no browser here: the page's address is opened (NSWorkspace records it) and the
// stand-in screen asks whether the user signs in there; if so, SignedIn is raised with the address, as the
// page's redirect back to the program would tell its service.
using System;
using System.Threading.Tasks;
using AppKit;
using Foundation;

namespace IXVEVO.Jarvis.Auth
{
    public class AuthService
    {
        public bool AreEndpointsInitialized
        {
            get { return true; }
        }

        /// <summary>
        /// Raised with the address of a sign-in page the user has signed in at.
        /// </summary>
        public static event EventHandler<string> SignedIn;

        /// <summary>
        /// The address other services send the user back to after signing in: the program's own.
        /// </summary>
        public string GetServiceRedirectUrl()
        {
            return NSBundle.MainBundle.InfoDictionary["CFBundleIdentifier"] + "://signin";
        }

        public Task CustomAuthRedirect(string url)
        {
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(url));
            var prompt = new NSAlert { AlertStyle = NSAlertStyle.Informational, MessageText = "Sign in", InformativeText = "Sign in at " + url };
            prompt.AddButton("Sign in");
            prompt.AddButton("Cancel");
            if (prompt.RunModal() == NSAlert.FirstButtonReturn)
            {
                SignedIn?.Invoke(this, url);
            }
            return Task.CompletedTask;
        }
    }
}
