using System;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using HPResourceInstance.Abstractions;

namespace Settings
{
    /// <summary>
    /// Before registration: the printer's details go with it only as the privacy preferences allow.
    /// Change preferences leads to them; Cancel, where continuing is allowed, goes on as the
    /// preferences are. Either closes the sheet.
    /// </summary>
    public class PiiOptinViewController : BaseViewController
    {
        public event EventHandler CancelEvent;

        public event EventHandler ChangePreferencesEvent;

        /// <summary>
        /// The controller that shows this sheet.
        /// </summary>
        public NSViewController Presentor { get; set; }

        public bool AllowContinue { get; set; }

        public override void LoadView()
        {
            var resources = ResourceModule.GetRegisteredInstance(ResourceModuleId.PrinterInfoText);
            View = new NSView(new CGRect(0, 0, 480, 200));
            View.AddSubview(NSTextField.CreateLabel(resources.GetString("PiiOptin_Title")));
            View.AddSubview(NSTextField.CreateLabel(resources.GetString("PiiOptin_Body")));
            View.AddSubview(NSButton.CreateButton(resources.GetString("PiiOptin_ChangePreferences"), () => Close(ChangePreferencesEvent)));
            var cancel = NSButton.CreateButton(resources.GetString("Cancel.Content"), () => Close(CancelEvent));
            cancel.Hidden = !AllowContinue;
            View.AddSubview(cancel);
        }

        private void Close(EventHandler chosen)
        {
            Presentor?.DismissViewController(this);
            chosen?.Invoke(this, EventArgs.Empty);
        }
    }
}
