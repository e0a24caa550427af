/*
 * Shows a first-launch intro popup for importing. On load it fills the title, intro text and
 * button caption from the resource module registered for Scan. Before each appearance it rounds
 * the white popup panel and dims the whole view with a translucent black backdrop. The three nib
 * button actions are forwarded unchanged as CloseEvent, ImportEvent and CancelEvent, which the
 * owner subscribes to.
 */
using System;

using Foundation;
using AppKit;
using Gotham_Common;
using HPResourceInstance.Abstractions;

namespace Scan
{
    [Register("ImportIntroViewController")]
    public partial class ImportIntroViewController : BaseViewController
    {
        /// <summary>
        /// Only stored and returned here; nothing in this class reads it.
        /// </summary>
        private NSViewController _presentor;
        private string _importButtonText;
        public NSViewController Presentor
        {
            get
            {
                return _presentor;
            }
            set
            {
                _presentor = value;
            }
        }

        /// <summary>
        /// Exported for key-value observing: the Will/DidChangeValue pair around the assignment
        /// notifies observers of this key, so a bound button caption updates when ViewDidLoad sets
        /// it.
        /// </summary>
        [Export("ImportButtonText")]
        public string ImportButtonText
        {
            get
            {
                return _importButtonText;
            }

            set
            {
                WillChangeValue("ImportButtonText");
                _importButtonText = value;
                DidChangeValue("ImportButtonText");
            }
        }

        #region Constructors
        /// <summary>
        /// Each handler starts as an empty lambda, so the Raise methods can call it without a null
        /// check; setting one to null instead of using += would make that raise throw.
        /// </summary>
        public EventHandler CloseEvent = (c, d) => { };
        public EventHandler ImportEvent = (c, d) => { };
        public EventHandler CancelEvent = (c, d) => { };
        public ImportIntroViewController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ImportIntroViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public ImportIntroViewController() : base("ImportIntroView", NSBundle.MainBundle)
        {
            Initialize();
        }

        /// <summary>
        /// Called by all three constructors; currently does nothing.
        /// </summary>
        void Initialize()
        {

        }
        #endregion
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Runs after the nib's outlets are connected, so the text fields can be written here.
            var resource = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(ResourceModuleId.Scan);
            ImportFirstLaunchTitle.StringValue = resource.GetString("ImportFirstLaunchTitle.Text");
            IntroTextView.StringValue = resource.GetString("ImportFirstLaunch.Text");
            ImportButtonText = resource.GetString("GetStartedButton.Content");
        }
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            // WantsLayer must come first so Layer exists; MasksToBounds then clips the panel's
            // subviews to its 26-point rounded corners.
            IntroPopUpView.WantsLayer = true;
            IntroPopUpView.Layer.CornerRadius = 26;
            IntroPopUpView.Layer.BackgroundColor = NSColor.White.CGColor;
            IntroPopUpView.Layer.MasksToBounds = true;

            View.WantsLayer = true;
            // Alpha 0.7 black lets the content behind the popup show through dimmed.
            View.Layer.BackgroundColor = NSColor.FromRgba(0, 0, 0, 0.7f).CGColor;
        }

        /// <summary>
        /// Hides the base View with an ImportView-typed one.
        /// </summary>
        public new ImportView View
        {
            get
            {
                // The cast throws if the nib's root view is not an ImportView.
                return (ImportView)base.View;
            }
        }

        private void RaiseCloseEvent()
        {
            CloseEvent(this, EventArgs.Empty);
        }

        private void RaiseImportEvent()
        {
            ImportEvent(this, EventArgs.Empty);
        }

        private void RaiseCancelEvent()
        {
            CancelEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each action only raises its event; closing, cancelling or importing is left to the
        /// subscriber.
        /// </summary>
        partial void OnCancel_Click(NSObject sender)
        {
            RaiseCancelEvent();
        }

        partial void OnCloseBtn_Click(NSObject sender)
        {
            RaiseCloseEvent();
        }

        partial void OnImport_Click(NSObject sender)
        {
            RaiseImportEvent();
        }
    }
}
