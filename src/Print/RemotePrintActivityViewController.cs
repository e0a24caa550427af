/*
 * Shows the view model's ActivityCenterList in a table, one text row per entry, with a detail line
 * and buttons for the entry at LastSelectedIndex. Selecting a row in the table writes
 * LastSelectedIndex. Refresh reads LastSelectedIndex back to reselect the row after reloading,
 * fill in the detail line and show Cancel and Clear according to the entry's flags. Refresh runs
 * on every collection change and on view model property changes while the page is visible. Cancel
 * and Clear pass the selected entry's EntryID to the view model, and Refresh re-reads the job
 * states.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.RemotePrintAC;

namespace Print
{
    /// <summary>
    /// The remote-print activity list: the jobs sent to printers through the cloud, newest first, each
    /// with its state and document; the selected one can be canceled while it prints, or cleared
    /// once done. Refresh reads the jobs' states again.
    /// </summary>
    public class RemotePrintActivityViewController : BaseViewController
    {
        private readonly RemotePrintACViewModel _vm;
        private readonly NSTableView _jobs = new NSTableView { Identifier = "Jobs" };
        private readonly NSTextField _noJobs = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _detail = NSTextField.CreateLabel(string.Empty);
        private readonly NSButton _cancel;
        private readonly NSButton _clear;
        private readonly NSButton _refresh;

        public RemotePrintActivityViewController(RemotePrintACViewModel vm)
        {
            _vm = vm;
            Name = "Print activity";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _noJobs.Identifier = "NoJobs";
            _detail.Identifier = "Detail";
            // Cancel and Clear act on the entry selected at the moment of the click; Refresh hides
            // both buttons when nothing is selected.
            _cancel = NSButton.CreateButton("Cancel", async () => await _vm.CancelRemoteJob(Selected.EntryID));
            _cancel.Identifier = "CancelJob";
            _clear = NSButton.CreateButton("Clear", async () => await _vm.ClearNotification(Selected.EntryID));
            _clear.Identifier = "Clear";
            _refresh = NSButton.CreateButton("Refresh", async () => await _vm.UpdateJobStatus());
            _refresh.Identifier = "Refresh";
            // Each row joins the entry's title, body and relative time, then trims the result; an
            // entry with an empty body and time shows just "Title:".
            _jobs.DataSource = new ListTableSource(() => _vm.ActivityCenterList.Select(r => $"{r.TitleText}: {r.BodyText} {r.RelativeDateTimeText}".Trim()).ToList());
            // SelectedRow is -1 when nothing is selected, and Selected treats any negative index
            // as no selection.
            _jobs.SelectionDidChange += (sender, e) => _vm.LastSelectedIndex = (int)_jobs.SelectedRow;
            // This handler is added once and is not tied to appearance, so list changes refresh
            // the page even while it is hidden.
            _vm.ActivityCenterList.CollectionChanged += (sender, e) => Refresh();
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            foreach (var view in new NSView[] { _noJobs, _jobs, _detail, _cancel, _clear, _refresh })
            {
                View.AddSubview(view);
            }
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
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            _noJobs.StringValue = _vm.ShowNoJobsMessage ? ResourceModule().GetString("NoPrintActivityAvailable/Text") : string.Empty;
            _jobs.ReloadData();
            var selected = Selected;
            if (selected != null)
            {
                // The row at LastSelectedIndex is selected again after the reload; false replaces
                // the selection rather than extending it.
                _jobs.SelectRow(_vm.LastSelectedIndex, false);
            }
            _detail.StringValue = selected == null ? string.Empty : $"{selected.DocumentName} | {selected.Printer} | {selected.DateTimeText}";
            // The != true check hides each button both when nothing is selected and when the
            // entry's flag is false.
            _cancel.Hidden = selected?.HasCancelBtn != true;
            _clear.Hidden = selected?.HasClearNotificationBtn != true;
        }

        /// <summary>
        /// The job selected in the list; null with none.
        /// </summary>
        private ActivityViewRec Selected => _vm.LastSelectedIndex >= 0 ? _vm.ActivityCenterList.ElementAtOrDefault(_vm.LastSelectedIndex) : null;

        private static HPResourceInstance.Abstractions.IResourceInstance ResourceModule()
        {
            // The activity center's resource module supplies the no-jobs text.
            return HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.ActivityCenter);
        }
    }
}
