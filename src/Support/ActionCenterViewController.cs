/*
 * Mirrors ActionCenterViewModel into a status header, an alert list and a detail panel for one
 * alert. Refresh is the single redraw: it runs on load, on every change to ActionCenterList, on
 * any view model property change while the view is visible, and on changes of the alert shown.
 * Selecting a row only tells the view model which alert was chosen. The panel always shows
 * LastSelectedItem as of the last Refresh, not the clicked row itself. Leaving the view
 * unsubscribes from the view model and calls Term on it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_Mac;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.ActionCenter;
using IXVEVO.ExtensionsVm.ActionCenter.Ui;

namespace Support
{
    /// <summary>
    /// The Action Center: the printer's state and its alerts, unread ones marked. Selecting an alert
    /// opens it, with its texts, links and buttons (answers to the printer, help, supplies, delete);
    /// an offline printer the computer has a queue for offers Diagnose and Fix.
    /// </summary>
    public class ActionCenterViewController : BaseViewController
    {
        private readonly ActionCenterViewModel _vm;
        private readonly IResourceInstance _resources = ResourceModule.GetRegisteredInstance(ResourceModuleId.ActionCenter);
        private readonly NSTextField _state = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _stateDetail = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _noAlerts = NSTextField.CreateLabel("No alerts");
        private readonly NSProgressIndicator _waiting = new NSProgressIndicator { Identifier = "Waiting", Indeterminate = true };
        private readonly NSTableView _alerts = new NSTableView { Identifier = "Alerts" };
        private readonly NSView _alert = new NSView { Identifier = "Alert" };
        private readonly NSButton _diagnose;
        /// <summary>
        /// This is the alert whose PropertyChanged is hooked to Refresh; at most one alert is
        /// hooked at a time.
        /// </summary>
        private ActionViewRec _shown;

        public ActionCenterViewController(ActionCenterViewModel vm)
        {
            _vm = vm;
            Name = _resources.GetString("ActionCenterTitle");
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _state.Identifier = "State";
            _stateDetail.Identifier = "StateDetail";
            _noAlerts.Identifier = "NoAlerts";
            _diagnose = NSButton.CreateButton("Diagnose and Fix", _vm.OnDiagnoseAndFix);
            _diagnose.Identifier = "DiagnoseAndFix";
            // Rows come from a function over ActionCenterList rather than a fixed list, and
            // RowText formats each one.
            _alerts.DataSource = new ListTableSource(() => _vm.ActionCenterList.Select(RowText).ToList());
            // SelectedRow is -1 when nothing is selected; ElementAtOrDefault then yields null and
            // Open does nothing.
            _alerts.SelectionDidChange += (sender, e) => Open((int)_alerts.SelectedRow);
            // This subscription lasts for the controller's lifetime, unlike the PropertyChanged
            // one that follows appearing and disappearing.
            _vm.ActionCenterList.CollectionChanged += (sender, e) => Refresh();
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_state);
            View.AddSubview(_stateDetail);
            View.AddSubview(_waiting);
            View.AddSubview(_noAlerts);
            View.AddSubview(_alerts);
            View.AddSubview(_alert);
            View.AddSubview(_diagnose);
            // Fills the header and the list from the current view model before any change arrives.
            Refresh();
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            _vm.PropertyChanged += Vm_PropertyChanged;
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            _vm.PropertyChanged -= Vm_PropertyChanged;
            // Term runs on every disappearance, after the PropertyChanged handler is removed.
            _vm.Term();
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
        }

        private static string RowText(ActionViewRec rec)
        {
            // Without the ViewedByUser bit, a record titled "Low ink" with cartridge text "Black"
            // and empty TestDisplay gives "* Low ink (Black)". A read record gives "Low ink
            // (Black)".
            var unread = (rec.DisplayFlags & (uint)ActionViewRec.UserViewUpdatesEnum.ViewedByUser) == 0 ? "* " : string.Empty;
            var cartridges = string.IsNullOrEmpty(rec.CartridgeListText) ? string.Empty : $" ({rec.CartridgeListText})";
            var ioRef = string.IsNullOrEmpty(rec.TestDisplay) ? string.Empty : $" [{rec.TestDisplay}]";
            return unread + rec.Title + cartridges + ioRef;
        }

        private void Refresh()
        {
            _state.StringValue = _vm.DeviceStateTitle ?? string.Empty;
            _stateDetail.StringValue = _vm.DeviceStateSubtitle ?? string.Empty;
            // The no-alerts label follows ShowDeviceStateImage, and Diagnose and Fix follows
            // ShowDiagnoseBtn.
            _noAlerts.Hidden = !_vm.ShowDeviceStateImage;
            _diagnose.Hidden = !_vm.ShowDiagnoseBtn;
            if (_vm.WaitingForData)
            {
                _waiting.StartAnimation(null);
            }
            else
            {
                _waiting.StopAnimation(null);
            }
            _alerts.ReloadData();
            // IndexOf gives -1 when LastSelectedItem is null or no longer in the list. No row is
            // then reselected and the detail panel is cleared.
            var selected = _vm.ActionCenterList.IndexOf(_vm.LastSelectedItem);
            if (selected >= 0)
            {
                _alerts.SelectRow(selected, false);
            }
            ShowAlert(selected >= 0 ? _vm.LastSelectedItem : null);
        }

        /// <summary>
        /// Selects the alert, and opens it (marking it read) or closes it again.
        /// </summary>
        private void Open(int row)
        {
            var rec = _vm.ActionCenterList.ElementAtOrDefault(row);
            if (rec != null)
            {
                // The choice is stored before the click is handled, so the view model has the
                // selected item and its row when it processes idEntry.
                _vm.LastSelectedItem = rec;
                _vm.LastSelectedIndex = row;
                _vm.ElementClickHandler(rec.XrefID, ActionCenterElement.idEntry);
            }
        }

        private void ShowAlert(ActionViewRec rec)
        {
            // Unhooking the previous alert first stops changes of an alert no longer shown from
            // refreshing the view. It also keeps a second handler from being added when Refresh
            // shows the same alert again.
            if (_shown != null)
            {
                _shown.PropertyChanged -= Vm_PropertyChanged;
            }
            _shown = rec;
            foreach (var old in _alert.Subviews)
            {
                old.RemoveFromSuperview();
            }
            if (rec == null)
            {
                return;
            }
            rec.PropertyChanged += Vm_PropertyChanged;
            _alert.AddSubview(NSTextField.CreateLabel(rec.Summary));
            // Full text and links appear only while ExpandedView is set; the summary and the
            // buttons always appear.
            if (rec.ExpandedView)
            {
                foreach (var paragraph in rec.FullText)
                {
                    _alert.AddSubview(NSTextField.CreateLabel(paragraph));
                }
                foreach (var link in rec.LinksPresent)
                {
                    _alert.AddSubview(NSButton.CreateButton(ElementTitle(link), () =>
                    {
                        // Link clicks are tracked before the view model handles them; the plain
                        // buttons below are handled without tracking.
                        _vm.TrackHyperlinkClick(rec.XrefID, link, null);
                        _vm.ElementClickHandler(rec.XrefID, link);
                    }));
                }
            }
            foreach (var id in rec.Buttons)
            {
                var button = NSButton.CreateButton(ElementTitle(id), () => _vm.ElementClickHandler(rec.XrefID, id));
                // The button's identifier is the element id it reports.
                button.Identifier = id;
                _alert.AddSubview(button);
            }
        }

        private string ElementTitle(string elementId)
        {
            // Falls back to the raw element id when the resources have no string for it.
            return _resources.GetString(elementId) ?? elementId;
        }
    }
}
