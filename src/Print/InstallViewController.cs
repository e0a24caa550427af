/*
 * Drives a dialog that offers an install action and a second continue-or-cancel action for the
 * device in SelectedDevice, with all text taken from the resource instance. ViewDidAppear fixes
 * the window chrome, picks texts according to _tempInstallImplemented and builds a device name for
 * the message. The two click handlers set WillInstall or backToMainPage before raising
 * InstallDismissedEvent, so subscribers should read those flags inside the handler.
 */
using System;
using HPResourceInstance.Abstractions;
using Gotham_Common;
using Foundation;
using AppKit;

namespace Print
{
    public partial class InstallViewController : BaseViewController
    {
        bool _tempInstallImplemented;
        NSViewController _presentor;
        public IResourceInstance ResourceInstance;
        public NSViewController Presentor
        {
            get { return _presentor; }
            set { _presentor = value; }
        }
        /// <summary>
        /// Starts with an empty delegate, so raising the event with no subscribers does not throw.
        /// </summary>
        public event EventHandler<EventArgs> InstallDismissedEvent = delegate { };
        public bool WillInstall;
        public bool backToMainPage;
        public bool IsAppear = false;

        #region Constructors

        // Called when created from unmanaged code
        public InstallViewController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public InstallViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public InstallViewController() : base("InstallView", NSBundle.MainBundle)
        {
            Initialize();
        }

        /// <summary>
        /// Every constructor runs this, and it only looks up the registered resource instance when
        /// none has been assigned yet.
        /// </summary>
        void Initialize()
        {
            if (ResourceInstance == null)
            {
                ResourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.InternalPrint);
            }
        }
        #endregion

        //strongly typed view accessor
        public new InstallView View
        {
            get
            {
                return (InstallView)base.View;
            }
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            IsAppear = true;
            //make control buttons dissapear
            View.Window.StandardWindowButton(NSWindowButton.MiniaturizeButton).Hidden = true;
            View.Window.StandardWindowButton(NSWindowButton.ZoomButton).Hidden = true;
            // Clearing the Resizable bit keeps the window at a fixed size.
            View.Window.StyleMask &= ~NSWindowStyle.Resizable;
            //make install page on the alert level
            View.Window.Level = NSWindowLevel.PopUpMenu;
            View.Window.Title = ResourceInstance.GetString("PrintPhotos_PrintButtonShort");
            string notes = string.Empty;
            InstallTitleTextView.StringValue = ResourceInstance.GetString("MacPrintInstall");
            InstallButton.Title = ResourceInstance.GetString("MacPrintInstallNow");
            // This flag picks both the continue button title and the format string used later for
            // the message.
            if (_tempInstallImplemented)
            {
                ContinueButton.Title = ResourceInstance.GetString("MacPrintContinue");
                notes = ResourceInstance.GetString("InstallPrompt");
            }
            else
            {
                ContinueButton.Title = ResourceInstance.GetString("CancelButton.Content");
                notes = ResourceInstance.GetString("MacPrintMessage");
            }

            Console.WriteLine("DnsHostName = " + SelectedDevice.Device.DeviceModel.Discovery.Network.DnsHostName);
            // A host name starting with "IXVEVO" loses its first two characters, so "IXVEVO12"
            // becomes "VEVO12".
            var extractedHostName = SelectedDevice.Device.HostName.StartsWith("IXVEVO", StringComparison.Ordinal) ?
                                    SelectedDevice.Device.HostName.Substring(2) : SelectedDevice.Device.HostName;
            if (string.IsNullOrEmpty(extractedHostName))
            {
                // This fallback runs only when the host name is empty, and it takes at most six
                // characters after the first two of the display name; otherwise it falls back to
                // the same empty host name.
                extractedHostName = SelectedDevice.Device.DisplayName.StartsWith("IXVEVO", StringComparison.Ordinal) ?
                                    SelectedDevice.Device.DisplayName.Substring(2, Math.Min(6, SelectedDevice.Device.DisplayName.Length - 2)) : SelectedDevice.Device.HostName;
            }

            string friendlyName = string.Empty;

            // The DNS host name wins if present, otherwise "model [host]", where a series name is
            // preferred over a model name, and with no host the plain ModelName is used.
            if (!string.IsNullOrEmpty(SelectedDevice.Device.DeviceModel.Discovery.Network.DnsHostName))
            {
                friendlyName = SelectedDevice.Device.DeviceModel.Discovery.Network.DnsHostName;
            }
            else
            {
                string modelName = !string.IsNullOrEmpty(SelectedDevice.Device.DeviceModel.ModelSeriesName) ? SelectedDevice.Device.DeviceModel.ModelSeriesName : SelectedDevice.Device.DeviceModel.ModelName;
                friendlyName = !string.IsNullOrEmpty(extractedHostName) ? string.Format("{0} [{1}]", modelName, extractedHostName) : SelectedDevice.ModelName;
            }

            // The notes string is used as a format pattern, with the display name as argument in
            // one branch and the install button title and friendly name in the other.
            InstallMsgTextView.StringValue = _tempInstallImplemented ? 
                string.Format(notes, SelectedDevice.Device.DisplayName) : string.Format(notes, InstallButton.Title, friendlyName);
            View.Frame = new CoreGraphics.CGRect(0, 0, 2000, 2000);
            // Buttons are resized only after their localized titles are set, so they fit the text.
            InstallButton.SizeToFit();
            ContinueButton.SizeToFit();
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            IsAppear = false;
        }

        partial void OnContinue_Click(Foundation.NSObject sender)
        {
            if (_tempInstallImplemented)
            {
                WillInstall = false;
                InstallDismissedEvent(this, EventArgs.Empty);
            }
            else
            {
                backToMainPage = true;
                InstallDismissedEvent(this, EventArgs.Empty);

                // Only this path closes the window; the other path leaves closing to event
                // subscribers.
                View.Window.Close();
            }
        }

        partial void OnInstall_Click(Foundation.NSObject sender)
        {
            WillInstall = true;
            // Both buttons are hidden so the user cannot trigger either action again while the
            // install proceeds.
            InstallButton.Hidden = true;
            ContinueButton.Hidden = true;
            InstallDismissedEvent(this, EventArgs.Empty);
        }
    }
}
