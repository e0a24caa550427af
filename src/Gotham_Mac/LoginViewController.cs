/*
 * Shows a login form with an icon, a host title and username and password fields, and reports the
 * user's choice through LoginEvent. Callers set Icon, Host and User before the view loads, because
 * ViewDidLoad copies them into the outlets once. Labels and button titles come from the
 * device-picker resource module. OK raises LoginEvent with true and Cancel with false, and the
 * entered text is read back through the UserEntryText and PasswordEntryText accessors.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;

using Gotham_CustomControls;

using HPResourceInstance.Abstractions;
using Gotham_Common;

namespace Gotham_Mac
{
    [Register ("LoginViewController")]
    public class LoginViewController : NSViewController
    {
        #region Constructors
        // Called when created from unmanaged code
        public LoginViewController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public LoginViewController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        #region events
        /// <summary>
        /// Starts with an empty delegate, so raising it with no subscribers does not throw.
        /// </summary>
        public event EventHandler<Gotham_Common.BoolCommandArgs> LoginEvent = delegate { };
        #endregion
        /// <summary>
        /// Loads the interface from the "LoginView" nib in the main bundle.
        /// </summary>
        public LoginViewController () : base ("LoginView", NSBundle.MainBundle)
        {
            Initialize ();
        }
        // Shared initialization code
        void Initialize ()
        {
        }
        #endregion

        # region XIB UI Elements

        [Outlet] Gotham_CustomControls.SecondaryButton CancelBtn { get; set; }
        [Outlet] AppKit.NSImageView IconView { get; set; }
        [Outlet] Gotham_CustomControls.PrimaryButton OkBtn { get; set; }
        [Outlet] AppKit.NSSecureTextField PasswordEntry { get; set; }
        [Outlet] AppKit.NSTextField PasswordLabel { get; set; }
        [Outlet] AppKit.NSTextField TextView { get; set; }
        [Outlet] AppKit.NSTextField TitleView { get; set; }
        [Outlet] AppKit.NSTextField UserEntry { get; set; }
        [Outlet] AppKit.NSTextField UserLabel { get; set; }

        /// <summary>
        /// Disposes each connected outlet and sets it to null, so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (IconView != null) {
                IconView.Dispose ();
                IconView = null;
            }

            if (TitleView != null) {
                TitleView.Dispose ();
                TitleView = null;
            }

            if (TextView != null) {
                TextView.Dispose ();
                TextView = null;
            }

            if (PasswordEntry != null) {
                PasswordEntry.Dispose ();
                PasswordEntry = null;
            }

            if (PasswordLabel != null) {
                PasswordLabel.Dispose ();
                PasswordLabel = null;
            }

            if (UserEntry != null) {
                UserEntry.Dispose ();
                UserEntry = null;
            }

            if (UserLabel != null) {
                UserLabel.Dispose ();
                UserLabel = null;
            }

            if (OkBtn != null) {
                OkBtn.Dispose ();
                OkBtn = null;
            }

            if (CancelBtn != null) {
                CancelBtn.Dispose ();
                CancelBtn = null;
            }
        }

        #endregion

        #region accessors
        /// <summary>
        /// Read only in ViewDidLoad; changing them after the view has loaded does not update the
        /// display.
        /// </summary>
        public NSImage Icon;
        public string Host;
        public string User;

        public NSTextField UserLabelText
        {
            get
            {
                return UserLabel;
            }
        }
        public NSTextField UserEntryText
        {
            get { return UserEntry; }
        }
        public NSTextField PasswordLabelText
        {
            get { return PasswordLabel; }
        }
        public NSTextField PasswordEntryText
        {
            get { return PasswordEntry; }
        }
        #endregion
        #region Override ViewController

        public override void ViewDidLoad()
        {
            // Takes the preferred size from the frame defined in the nib, before any field is
            // filled in.
            PreferredContentSize = View.Frame.Size;
            View.WantsLayer = true;
            this.View.Layer.BackgroundColor = NSColor.White.CGColor;
            // Every localized string below comes from this one instance, so the module must be
            // registered before the view loads.
            IResourceInstance ri = ResourceModule.GetRegisteredInstance(ResourceModuleId.DevicepickerResourceModuleId);
            UserLabel.StringValue = ri.GetString("Username");
            PasswordLabel.StringValue = ri.GetString("Password");
            IconView.Image = Icon;
            TitleView.StringValue = Host;
            TextView.StringValue = ri.GetString("AdministratorLogin_Title");
            UserEntry.StringValue = User;
            // The password field is emptied on every load, while the username is prefilled from
            // User.
            PasswordEntry.StringValue = "";
            OkBtn.Title = ri.GetString("OK");
            // LoginEvent carries only which button was pressed; subscribers read the credentials
            // from the entry fields themselves.
            OkBtn.Activated += delegate
            {
                LoginEvent(this, new BoolCommandArgs(true));
            };
            CancelBtn.Title = ri.GetString("Cancel.Content");
            CancelBtn.Activated += delegate
            {
                LoginEvent(this, new BoolCommandArgs(false));
            };
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Gives the username field focus once the view is on screen.
            UserEntry.BecomeFirstResponder();
        }
        #endregion
    }
}
