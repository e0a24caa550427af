/*
 * Backs a confirmation dialog whose title, text, image, button labels and cancel-button visibility
 * are exposed as key-value observable properties, so setting any of them notifies bound views. The
 * view gets a white layer background, and before each appearance it lays out its subviews and
 * publishes the resulting frame size as PreferredContentSize for whatever presents it. The OK and
 * Cancel actions both go through RaiseConfirmationResponse, which fires ConfirmationEvent with a
 * ConfirmationDialogArgs carrying true or false.
 */
using System;

using Foundation;

using AppKit;

namespace Gotham_Libraries
{

    [Register("ConfirmationViewController")]
    public class ConfirmationViewController : NSViewController
    {
        /// <summary>
        /// Set on the first ViewWillAppear, so the layer setup inside that branch runs once per
        /// instance.
        /// </summary>
        bool _appeared;
        NSImage _image;
        string _confirmTitle;
        string _confirmText;
        string _cancelButtonText;
        string _okButtonText;
        bool _hideCancelButton;
        NSViewController _presentor;
        [Export("Image")]
        public NSImage Image
        {
            get { return _image; }
            set
            {
                // The Will/Did pair brackets the assignment so key-value observers, such as
                // bindings, see the change; assigning the field alone would leave bound controls
                // stale.
                WillChangeValue("Image");
                _image = value; 
                DidChangeValue("Image");
            }
        }
        [Export("ConfirmTitle")]
        public string ConfirmTitle
        {
            get { return _confirmTitle; }
            set
            {
                WillChangeValue("ConfirmTitle");
                _confirmTitle = value;
                DidChangeValue("ConfirmTitle");
            }
        }
        [Export("ConfirmText")]
        public string ConfirmText
        {
            get { return _confirmText; }
            set
            {
                WillChangeValue("ConfirmText");
                _confirmText = value;
                DidChangeValue("ConfirmText");
            }
        }
        /// <summary>
        /// Observable like the other exported keys; the setter notifies observers even when the new
        /// value equals the old one.
        /// </summary>
        [Export("HideCancelButton")]
        public bool HideCancelButton
        {
            get { return _hideCancelButton; }
            set
            {
                WillChangeValue("HideCancelButton");
                _hideCancelButton = value;
                DidChangeValue("HideCancelButton");
            }
        }
        [Export("CancelButtonText")]
        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            set
            {
                WillChangeValue("CancelButtonText");
                _cancelButtonText = value;
                DidChangeValue("CancelButtonText");
            }
        }
        [Export("OkButtonText")]
        public string OkButtonText
        {
            get { return _okButtonText; }
            set
            {
                WillChangeValue("OkButtonText");
                _okButtonText = value;
                DidChangeValue("OkButtonText");
            }

        }
        /// <summary>
        /// Plain property with no change notification, unlike the exported ones, so bindings are
        /// not told when it changes.
        /// </summary>
        public NSViewController Presentor
        {
            get { return _presentor; }
            set { _presentor = value; }
        }

        /// <summary>
        /// Starts with an empty handler so RaiseConfirmationResponse can invoke it without a null
        /// check when nobody has subscribed.
        /// </summary>
        public event EventHandler<EventArgs> ConfirmationEvent = (c, d) => { };
        /// <summary>
        /// Used by the runtime when wrapping an already existing native instance.
        /// </summary>
        public ConfirmationViewController(IntPtr handle) : base(handle) { Initialize(); }
        [Export("initWithCoder:")]
        public ConfirmationViewController(NSCoder coder) : base(coder) { Initialize(); }
        /// <summary>
        /// Loads the view from a nib named NSView in the main bundle.
        /// </summary>
        public ConfirmationViewController() : base("NSView", NSBundle.MainBundle) { Initialize(); }

        void Initialize()
        {

        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Setting WantsLayer first makes the view layer-backed, so View.Layer exists when its
            // background colour is set on the next line.
            View.WantsLayer = true;

            View.Layer.BackgroundColor = NSColor.White.CGColor;
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            if (!_appeared)
            {
                _appeared = true;
                View.WantsLayer = true;
                View.Layer.BackgroundColor = NSColor.White.CGColor;
            }

            // Layout is forced first so View.Frame reflects the constraints before its size is
            // copied into PreferredContentSize.
            View.LayoutSubtreeIfNeeded();

            PreferredContentSize = View.Frame.Size;


        }

        /// <summary>
        /// Carries the user's choice; subscribers receive it typed as EventArgs and must cast to
        /// read Response.
        /// </summary>
        public class ConfirmationDialogArgs : EventArgs
        {
            public bool Response { get; private set; }
            public ConfirmationDialogArgs(bool resp)
            {
                Response = resp;

            }

        }

        /// <summary>
        /// Public so code can answer the dialog without a button click; true means confirmed, false
        /// means cancelled.
        /// </summary>
        public void RaiseConfirmationResponse(bool resp)
        {
            ConfirmationEvent(this, new ConfirmationDialogArgs(resp));
        }

        /// <summary>
        /// The selector string, trailing colon included, must match the action name connected in
        /// the interface file.
        /// </summary>
        [Action("OnCancel_Click:")]
        void OnCancel_Click(NSObject sender)
        {
            RaiseConfirmationResponse(false);
        }
        [Action("OnOk_Click:")]
        void OnOk_Click(NSObject sender)
        {
            RaiseConfirmationResponse(true);

        }

        void ReleaseDesignerOutlets()
        {

        }
    }
}
