/*
 * Drives three alternative panels in one view from the shared Smart Tasks view model: the empty
 * state, a summary of the selected task, and an editor. Update decides which panel shows and sets
 * the dependent text and enablement from view-model flags. It runs on load, on appearance and
 * after every property change from either VM or VM.SmartTaskVm. Editor controls write each edit
 * into SmartTaskVm as it happens. FillEditor copies the view model's values back into the controls
 * only when the editor opens, so the controls are not rewritten while the user works.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.SmartTasks;

namespace SmartTasks
{
    /// <summary>
    /// The detail side of the Smart Tasks page: the selected Smart Task's summary (start, edit,
    /// delete, how its last run went), the Smart Task being created or edited (its title, its
    /// destinations each with its pane, its file type), or, with none yet, the empty state.
    /// </summary>
    public class SmartTaskDetailViewController : SmartTasksBaseController
    {
        /// <summary>
        /// Update shows or hides these three panels, and the editor takes precedence when
        /// ShowCreateEditView is set.
        /// </summary>
        private readonly NSView _empty = new NSView { Identifier = "Empty" };
        private readonly NSView _summary = new NSView { Identifier = "Summary" };
        private readonly NSView _editor = new NSView { Identifier = "Editor" };
        private readonly NSTextField _summaryTitle = NSTextField.CreateLabel(null);
        private readonly NSTextField _printSummary = NSTextField.CreateLabel(null);
        private readonly NSTextField _emailSummary = NSTextField.CreateLabel(null);
        private readonly NSTextField _saveToSummary = NSTextField.CreateLabel(null);
        private readonly NSTextField _status = NSTextField.CreateLabel(null);
        /// <summary>
        /// _start, _save and _delete are created in the constructor because Button uses
        /// _resourceInstance, an instance member, which a field initializer cannot reference.
        /// </summary>
        private readonly NSButton _start;
        private readonly NSTextField _title = new NSTextField { Identifier = "Title" };
        private readonly NSTableView _destinations = new NSTableView { Identifier = "Destinations" };
        private readonly NSView _printPane = new NSView { Identifier = "PrintPane" };
        private readonly NSView _emailPane = new NSView { Identifier = "EmailPane" };
        private readonly NSView _saveToPane = new NSView { Identifier = "SaveToPane" };
        private readonly NSButton _print = new NSButton { Identifier = "Print" };
        private readonly NSPopUpButton _copies = new NSPopUpButton { Identifier = "Copies" };
        private readonly NSPopUpButton _color = new NSPopUpButton { Identifier = "Color" };
        private readonly NSPopUpButton _duplex = new NSPopUpButton { Identifier = "Duplex" };
        private readonly NSButton _email = new NSButton { Identifier = "Email" };
        private readonly NSTextField _recipients = new NSTextField { Identifier = "Recipients" };
        private readonly NSTextField _subject = new NSTextField { Identifier = "Subject" };
        private readonly NSTextField _message = new NSTextField { Identifier = "Message" };
        private readonly NSPopUpButton _fileType = new NSPopUpButton { Identifier = "FileType" };
        private readonly NSButton _save;
        private readonly NSButton _delete;

        public SmartTaskDetailViewController(SmartTasksMainViewModel vm)
        {
            VM = vm;
            IsDetail = true;
            // IsMaster is always the opposite of IsDetail, which marks this controller as the
            // detail side.
            IsMaster = !IsDetail;
            _start = Button("StartSmartTask", "Start", Start);
            _save = Button("Save.Content", "Save", Save);
            // The editor's delete runs EditDeleteBtnClickCmd. The summary's Delete, added in
            // LoadView, runs SmartTaskDeleteBtnClickCmd instead.
            _delete = Button("Delete.Text", "DeleteSmartTask", () => VM.EditDeleteBtnClickCmd.Execute(null));
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 700, 700));

            _empty.AddSubview(NSTextField.CreateLabel(_resourceInstance.GetString("EmptySmartTasksText")));
            _empty.AddSubview(Button("CreateSmartTaskTitle", "CreateSmartTask", () => VM.CreateShortcutCommand.Execute(null)));

            foreach (var view in new NSView[] { _summaryTitle, _printSummary, _emailSummary, _saveToSummary, _status, _start })
            {
                _summary.AddSubview(view);
            }
            _summary.AddSubview(Button("SmartTaskEditBtn.Content", "Edit", () => VM.EditShortcutCommand.Execute(null)));
            _summary.AddSubview(Button("Delete.Text", "Delete", () => VM.SmartTaskDeleteBtnClickCmd.Execute(null)));

            // Each change writes the title straight into the view model. FillEditor copies it the
            // other way when the editor opens.
            _title.Changed += (sender, e) => VM.SmartTaskVm.SelectedShortcutTitle = _title.StringValue;
            // Each row reads "title: subtitle", or "title: " followed by the not-added text when
            // ShowNotAdded is set. The list is read again on every reload.
            _destinations.DataSource = new ListTableSource(() => VM.SmartTaskVm.DestinationList
                .Select(i => i.Title + ": " + (i.ShowNotAdded ? _resourceInstance.GetString("DestinationNotAdded") : i.SubTitle)).ToList());
            // With no row selected, SelectedRow is -1, so ElementAtOrDefault returns null and
            // ShowPane changes nothing. A row past the end of the list behaves the same way.
            _destinations.SelectionDidChange += (sender, e) => ShowPane(VM.SmartTaskVm.DestinationList.ElementAtOrDefault((int)_destinations.SelectedRow));

            // DestinationList entry 0 is used as the print destination and entry 1 as email, so
            // the list must hold at least two entries when the view loads.
            Checkbox(_print, VM.SmartTaskVm.DestinationList[0].Title, on =>
            {
                VM.SmartTaskVm.IsPrintSelected = on;
                VM.SmartTaskVm.UpdatePrintDestinationProperties();
            });
            _copies.AddItems(VM.PrintCopiesList.ToArray());
            _color.AddItems(VM.PrintColorList.ToArray());
            _duplex.AddItems(VM.PrintDuplexList.ToArray());
            // Copies is stored as the selected item's title string. Through Chosen, every popup
            // choice also runs UpdatePrintDestinationProperties.
            Chosen(_copies, copies => VM.SmartTaskVm.SelectedShortcutDestinations.Print.Copies = copies);
            Chosen(_color, color => VM.SmartTaskVm.SelectedPrintColor = color);
            Chosen(_duplex, duplex => VM.SmartTaskVm.SelectedPrintDuplex = duplex);
            foreach (var view in new NSView[] { _print, _copies, _color, _duplex })
            {
                _printPane.AddSubview(view);
            }

            Checkbox(_email, VM.SmartTaskVm.DestinationList[1].Title, on =>
            {
                VM.SmartTaskVm.IsEmailSelected = on;
                // Marks that the email checkbox was clicked before the email destination is
                // recomputed.
                VM.EmailDestinationClicked = true;
                VM.SmartTaskVm.UpdateEmailDestinationProperties();
            });
            _recipients.PlaceholderString = _resourceInstance.GetString("EmailRecipientsPlaceholder");
            // Recipients live on the main view model, not on SmartTaskVm. When the view model
            // changes them, VM_PropertyChanged writes them back into this field.
            _recipients.Changed += (sender, e) =>
            {
                VM.SmartTaskRecipients = _recipients.StringValue;
                VM.SmartTaskVm.UpdateEmailDestinationProperties();
            };
            _subject.PlaceholderString = _resourceInstance.GetString("EmailSubjectPlaceholder");
            _subject.Changed += (sender, e) => VM.SmartTaskVm.SelectedShortcutDestinations.Email.Subject = _subject.StringValue;
            _message.PlaceholderString = _resourceInstance.GetString("EmailMessagePlaceholder");
            _message.Changed += (sender, e) => VM.SmartTaskVm.SelectedShortcutDestinations.Email.Message = _message.StringValue;
            var contacts = Button("PickContact", "Contacts", () => VM.PickContactCommand.Execute(null));
            foreach (var view in new NSView[] { _email, _recipients, contacts, _subject, _message })
            {
                _emailPane.AddSubview(view);
            }

            _fileType.AddItems(VM.DefaultFileTypeList.ToArray());
            // As with every popup, Chosen runs UpdatePrintDestinationProperties after the file
            // type is stored.
            Chosen(_fileType, fileType => VM.SmartTaskVm.SelectedFileType = fileType);
            var cancel = Button("Cancel", "Cancel", () => VM.CancelBtnClickCmd.Execute(null));
            foreach (var view in new NSView[] { _title, _destinations, _printPane, _emailPane, _saveToPane, _fileType, _save, cancel, _delete })
            {
                _editor.AddSubview(view);
            }

            View.AddSubview(_empty);
            View.AddSubview(_summary);
            View.AddSubview(_editor);
            // Runs once now, so the right panel shows before any property change arrives.
            Update();
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            VM.PropertyChanged += VM_PropertyChanged;
            // Both view models report to the same handler, so a change in either one runs Update
            // again.
            VM.SmartTaskVm.PropertyChanged += VM_PropertyChanged;
            Update();
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            VM.PropertyChanged -= VM_PropertyChanged;
            VM.SmartTaskVm.PropertyChanged -= VM_PropertyChanged;
        }

        private NSButton Button(string titleId, string identifier, Action action)
        {
            var button = NSButton.CreateButton(_resourceInstance.GetString(titleId), action);
            button.Identifier = identifier;
            return button;
        }

        private void Checkbox(NSButton checkbox, string title, Action<bool> turned)
        {
            checkbox.Title = title;
            checkbox.SetButtonType(NSButtonType.Switch);
            checkbox.Activated += (sender, e) =>
            {
                // The state is read after the click has toggled it, so on means the box is now
                // checked. The table reloads so the row's subtitle follows the change.
                turned(checkbox.State == NSCellStateValue.On);
                _destinations.ReloadData();
            };
        }

        private void Chosen(NSPopUpButton popup, Action<string> chosen)
        {
            popup.Activated += (sender, e) =>
            {
                chosen(popup.TitleOfSelectedItem);
                // Every popup, file type included, triggers the print destination update after its
                // choice is stored.
                VM.SmartTaskVm.UpdatePrintDestinationProperties();
            };
        }

        private void ShowPane(DestinationListItem item)
        {
            // A null item, or an ItemName that matches no case, leaves the panes as they are.
            switch (item?.ItemName)
            {
                case DestinationListItemId.Print:
                    VM.ShowPrintPane();
                    break;
                case DestinationListItemId.Email:
                    VM.ShowEmailPane();
                    break;
                case DestinationListItemId.SaveTo:
                    VM.ShowSaveToPane();
                    break;
            }
        }

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The editor is filled only when the view model opens it, not on every change, so
            // edits in progress are not overwritten.
            if (e.PropertyName == nameof(VM.ShowCreateEditView) && VM.ShowCreateEditView)
            {
                FillEditor();
            }
            else if (e.PropertyName == nameof(VM.SmartTaskRecipients))
            {
                // Recipients are copied back only when the view model reports a change to them.
                _recipients.StringValue = VM.SmartTaskRecipients ?? string.Empty;
            }
            Update();
        }

        /// <summary>
        /// Shows the Smart Task to edit as the view model has it.
        /// </summary>
        private void FillEditor()
        {
            var task = VM.SmartTaskVm;
            var destinations = task.SelectedShortcutDestinations;
            _title.StringValue = task.SelectedShortcutTitle ?? string.Empty;
            _print.State = task.IsPrintSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            _copies.SelectItem(destinations.Print.Copies);
            _color.SelectItem(task.SelectedPrintColor);
            _duplex.SelectItem(task.SelectedPrintDuplex);
            _email.State = task.IsEmailSelected ? NSCellStateValue.On : NSCellStateValue.Off;
            _recipients.StringValue = VM.SmartTaskRecipients ?? string.Empty;
            _subject.StringValue = destinations.Email.Subject ?? string.Empty;
            _message.StringValue = destinations.Email.Message ?? string.Empty;
            _fileType.SelectItem(task.SelectedFileType);
            // The save-to pane is rebuilt on every fill, so the old repository checkboxes are
            // removed before the new ones are added.
            foreach (var old in _saveToPane.Subviews)
            {
                old.RemoveFromSuperview();
            }
            foreach (var repository in destinations.SaveTo.Repositories)
            {
                var checkbox = new NSButton { Identifier = repository.Destination };
                // The state is set before Checkbox adds the click handler. The handler reads the
                // state only when the box is clicked.
                checkbox.State = repository.IsCloudDestinationSelected ? NSCellStateValue.On : NSCellStateValue.Off;
                Checkbox(checkbox, repository.DisplayName, on =>
                {
                    destinations.SaveTo.SetCloudSelected(repository.Destination, on);
                    task.UpdateSaveToDestinationProperties();
                });
                // Keeps the checkbox in step when the repository's selection changes from
                // elsewhere.
                repository.PropertyChanged += (sender, e) => checkbox.State = repository.IsCloudDestinationSelected ? NSCellStateValue.On : NSCellStateValue.Off;
                _saveToPane.AddSubview(checkbox);
            }
            // Clearing the table's selection means the next click on any row, even the row chosen
            // before, changes the selection and shows its pane.
            _destinations.DeselectAll(null);
        }

        private void Update()
        {
            _editor.Hidden = !VM.ShowCreateEditView;
            // The summary needs the summary flag and a selected task, and it gives way to the
            // editor.
            _summary.Hidden = VM.ShowCreateEditView || !VM.ShowShortcutSummary || VM.SelectedShortcut == null;
            _empty.Hidden = VM.ShowCreateEditView || !VM.ShowEmptyShortcuts;

            var shortcut = VM.SelectedShortcut;
            _summaryTitle.StringValue = shortcut?.Title ?? string.Empty;
            _printSummary.StringValue = shortcut?.Destinations.Print.IsSelected == true ? shortcut.PrintString : string.Empty;
            _emailSummary.StringValue = shortcut?.Destinations.Email.IsSelected == true ? shortcut.EmailString : string.Empty;
            _saveToSummary.StringValue = shortcut?.Destinations.SaveTo.IsSelected == true ? shortcut.SaveToString : string.Empty;
            // The checks run in order: running, then done, then failed, then not run. A job
            // flagged both done and failed therefore reads as done.
            var status = VM.JobInProgress ? "SmartTaskRunning" : VM.JobDone ? "SmartTaskDone" : VM.JobError ? "SmartTaskFailed" : "SmartTaskNotRun";
            _status.StringValue = VM.ShowStatus ? _resourceInstance.GetString(status) : string.Empty;
            // Start stays disabled while a job runs, whatever EnableStartBtn says.
            _start.Enabled = VM.EnableStartBtn && !VM.JobInProgress;

            _printPane.Hidden = !VM.IsPrintPaneVisible;
            _emailPane.Hidden = !VM.IsEmailPaneVisible;
            _saveToPane.Hidden = !VM.IsSaveToPaneVisible;
            // Save needs the view model's done flag and no busy work in progress.
            _save.Enabled = VM.EnableDoneBtn && !VM.IsBusy;
            _delete.Hidden = !VM.IsEditMode;
            _destinations.ReloadData();
        }

        private async void Start()
        {
            await VM.StartSmartTaskAsync();
        }

        private async void Save()
        {
            await VM.SaveSmartTaskHandler();
        }
    }
}
