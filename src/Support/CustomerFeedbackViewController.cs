/*
 * Binds the feedback form's controls to CustomerFeedbackViewModel. The two pop-ups and the comment
 * field write their values into it as the user acts, and Send passes the comment text to
 * SendFeedback. The controller subscribes to PropertyChanged once, in its constructor. Every
 * change runs Refresh, which sets the labels and Send's enabled state from the view model and
 * rebuilds the details panel. A raised ShowInternetError flag is answered with a single warning
 * alert.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.CustomerFeedback;

namespace Support
{
    /// <summary>
    /// Customer feedback: how likely the user is to recommend the app (0 to 10), how easy it is to use
    /// (1 to 5) and a comment, sent once both ratings are chosen (or, after feedback was sent before,
    /// once there is a comment); the printer and system details that go with it.
    /// </summary>
    public class CustomerFeedbackViewController : BaseViewController
    {
        private readonly CustomerFeedbackViewModel _vm;
        private readonly NSTextField _alreadySent = NSTextField.CreateLabel("You have already sent your feedback. You can still send a comment.");
        private readonly NSTextField _thankYou = NSTextField.CreateLabel("Thank you for your feedback.");
        private readonly NSTextField _charactersLeft = NSTextField.CreateLabel(string.Empty);
        private readonly NSView _details = new NSView { Identifier = "Details" };
        private readonly NSPopUpButton _recommend = new NSPopUpButton { Identifier = "Recommend" };
        private readonly NSPopUpButton _easeOfUse = new NSPopUpButton { Identifier = "EaseOfUse" };
        private readonly NSTextField _comments = new NSTextField { Identifier = "Comments" };
        private readonly NSButton _send;

        public CustomerFeedbackViewController(CustomerFeedbackViewModel vm)
        {
            _vm = vm;
            Name = "Feedback";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _alreadySent.Identifier = "AlreadySent";
            _thankYou.Identifier = "ThankYou";
            _charactersLeft.Identifier = "CharactersLeft";
            // Index 0 of each pop-up is the placeholder, so each rating sits one index above its
            // value: items 1 to 11 of the first are 0 to 10, and items 1 to 5 of the second are 1
            // to 5.
            _recommend.AddItems(new[] { _vm.EaseOfUsePlaceholder }.Concat(Enumerable.Range(0, 11).Select(i => i.ToString())).ToArray());
            _easeOfUse.AddItems(new[] { _vm.EaseOfUsePlaceholder }.Concat(Enumerable.Range(1, 5).Select(i => i.ToString())).ToArray());
            _recommend.Activated += (sender, e) =>
            {
                // The placeholder at index 0 gives NPSSelected false and NPSValue -1; index 4
                // gives NPSValue 3.
                _vm.NPSSelected = _recommend.IndexOfSelectedItem > 0;
                _vm.NPSValue = (int)_recommend.IndexOfSelectedItem - 1;
            };
            _easeOfUse.Activated += (sender, e) =>
            {
                _vm.EaseOfUseSelected = _easeOfUse.IndexOfSelectedItem > 0;
                // The chosen item's title is stored as the value, for example "4"; the placeholder
                // stores "unknown".
                _vm.EaseOfUseValue = _vm.EaseOfUseSelected ? _easeOfUse.TitleOfSelectedItem : "unknown";
            };
            _comments.Changed += (sender, e) =>
            {
                // Counts characters left, not typed. With MaxCharacterCount 500 and 120 characters
                // typed, CharacterCount is "380", which string.Format then puts into
                // CharacterCountString.
                _vm.CharacterCount = (_vm.MaxCharacterCount - _comments.StringValue.Length).ToString();
                _vm.FormattedCount = string.Format(_vm.CharacterCountString, _vm.CharacterCount);
            };
            // Sends the field's text as it is at the moment of the click.
            _send = NSButton.CreateButton("Send", () => _vm.SendFeedback(_comments.StringValue));
            _send.Identifier = "Send";
            // Because this is subscribed in the constructor, Refresh can run before LoadView; it
            // only touches controls created as fields.
            _vm.PropertyChanged += Vm_PropertyChanged;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_alreadySent);
            View.AddSubview(_recommend);
            View.AddSubview(_easeOfUse);
            View.AddSubview(_comments);
            View.AddSubview(_charactersLeft);
            View.AddSubview(_send);
            View.AddSubview(_thankYou);
            View.AddSubview(_details);
            Refresh();
        }

        private async void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
            // The flag is cleared before the alert is awaited. If clearing raises another change,
            // the nested call finds the flag false, so the alert opens once per raise.
            if (e.PropertyName == nameof(CustomerFeedbackViewModel.ShowInternetError) && _vm.ShowInternetError)
            {
                _vm.ShowInternetError = false;
                var alert = new AlertArguments(AlertStyle.Warning, "No internet connection", "Your feedback was not sent. Connect to the internet and send it again.");
                alert.AddButton(AlertButtonStyle.Primary, "OK", 0);
                await DisplayAlert(alert);
            }
        }

        private void Refresh()
        {
            // The already-sent note shows for completed feedback until the thank-you replaces it.
            _alreadySent.Hidden = !_vm.IsFeedbackComplete || _vm.ShowThankYou;
            _thankYou.Hidden = !_vm.ShowThankYou;
            _charactersLeft.StringValue = _vm.FormattedCount ?? string.Empty;
            // Sending stays off once the thank-you shows, even if the view model enables it.
            _send.Enabled = _vm.EnableSendFeedback && !_vm.ShowThankYou;
            // The details are rebuilt on every refresh in a fixed order: printer, connection,
            // operating system, language, country, app version. A missing value shows as an empty
            // label.
            foreach (var old in _details.Subviews)
            {
                old.RemoveFromSuperview();
            }
            foreach (var detail in new[] { _vm.PrinterName, _vm.ConnectionType, _vm.OperatingSystem, _vm.Language, _vm.Country, _vm.AppVersion })
            {
                _details.AddSubview(NSTextField.CreateLabel(detail ?? string.Empty));
            }
        }
    }
}
