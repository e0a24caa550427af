/*
 * Runs the print-quality tools page over its view model, which owns all the state. The constructor
 * wires buttons to the view model's commands and subscribes once. Each change event rebuilds the
 * manual-alignment rows when their source or visibility changes, refreshes the in-page controls
 * once the view is loaded, and then checks the alert dialogs. Alerts are tracked in _dialogs,
 * which maps each builder to its raised condition, and in _raised, which records which alerts have
 * already been posted, so each one shows once per raise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.ProductMaintenanceVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace Settings
{
    /// <summary>
    /// Print Quality Tools: aligns (or calibrates) and cleans the selected printer's print heads. A
    /// running step shows in the page with its progress and Cancel, the pattern choices of a manual
    /// alignment as a popup for each row; the view model's other dialogs (a semi-automatic step, the
    /// next cleaning level, a result, a scan error, an error) show as alerts when it raises them.
    /// </summary>
    public class ProductMaintenanceViewController : BaseViewController
    {
        private readonly ProductMaintenanceViewModel _vm;
        private readonly NSProgressIndicator _waiting = new NSProgressIndicator { Identifier = "Waiting" };
        private readonly NSButton _align;
        private readonly NSTextField _alignBody = NSTextField.CreateLabel(string.Empty);
        private readonly NSButton _clean;
        private readonly NSTextField _cleanBody = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _notSupported = NSTextField.CreateLabel(string.Empty);
        private readonly NSView _step = new NSView { Identifier = "Step" };
        private readonly NSTextField _stepTitle = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _stepBody = NSTextField.CreateLabel(string.Empty);
        private readonly NSProgressIndicator _stepProgress = new NSProgressIndicator { Identifier = "Progress" };
        private readonly NSButton _stepCancel;
        private readonly NSView _choices = new NSView { Identifier = "Choices" };
        private readonly NSTextField _choicesTitle = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _choicesText = NSTextField.CreateLabel(string.Empty);
        private readonly NSView _rows = new NSView { Identifier = "Rows" };
        private readonly NSButton _choicesDone;
        private readonly NSButton _choicesExit;

        /// <summary>
        /// The dialogs shown as alerts, each with whether it is raised.
        /// </summary>
        private readonly Dictionary<Func<AlertArguments>, Func<bool>> _dialogs;
        /// <summary>
        /// Holds the builders already posted for the current raise. An entry leaves when its
        /// condition goes false, so a later raise shows the dialog again. The set is cleared when
        /// the page disappears.
        /// </summary>
        private readonly HashSet<Func<AlertArguments>> _raised = new HashSet<Func<AlertArguments>>();
        /// <summary>
        /// True only between ViewDidAppear and ViewDidDisappear; no alert is posted or shown
        /// outside that time.
        /// </summary>
        private bool _shown;

        public ProductMaintenanceViewController(ProductMaintenanceViewModel vm)
        {
            _vm = vm;
            Name = vm.GetString("PrintQualityToolsExtDisplayNameId");
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _align = NSButton.CreateButton(string.Empty, () => _vm.AlignCommand.Execute());
            _align.Identifier = "Align";
            _alignBody.Identifier = "AlignText";
            _clean = NSButton.CreateButton(string.Empty, () => _vm.CleanCommand.Execute());
            _clean.Identifier = "Clean";
            _cleanBody.Identifier = "CleanText";
            _notSupported.Identifier = "NotSupported";
            _stepTitle.Identifier = "StepTitle";
            _stepBody.Identifier = "StepText";
            _stepCancel = NSButton.CreateButton(string.Empty, () => _vm.InfoDialogCancelCommand.Execute());
            _stepCancel.Identifier = "Cancel";
            _choicesTitle.Identifier = "ChoicesTitle";
            _choicesText.Identifier = "ChoicesText";
            _choicesDone = NSButton.CreateButton(string.Empty, () => _vm.ManualAlignmentChoicesDialogDoneCommand.Execute());
            _choicesDone.Identifier = "Done";
            _choicesExit = NSButton.CreateButton(string.Empty, () => _vm.ManualAlignmentChoicesDialogExitCommand.Execute());
            _choicesExit.Identifier = "Exit";
            // Each condition is read live on every check. The result alert needs the info dialog
            // up with no progress and a Close button. When the same info dialog has progress, it
            // is shown in the page by _step instead.
            _dialogs = new Dictionary<Func<AlertArguments>, Func<bool>>
            {
                { ErrorAlert, () => _vm.ShowErrorDialog },
                { ResultAlert, () => _vm.ShowInfoDialog && !_vm.ShowProgress && _vm.ShowCloseButton },
                { CleanLevelAlert, () => _vm.ShowCleanLevelDialog },
                { SemiAutoAlert, () => _vm.ShowSemiAutoLevelDialog },
                { ScanErrorAlert, () => _vm.ShowScanErrorDialog }
            };
            // Subscribed for the controller's whole lifetime rather than per appearance: row
            // building still runs while the page is hidden, and _shown holds the alerts back.
            _vm.PropertyChanged += Vm_PropertyChanged;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_waiting);
            View.AddSubview(_align);
            View.AddSubview(_alignBody);
            View.AddSubview(_clean);
            View.AddSubview(_cleanBody);
            View.AddSubview(_notSupported);
            _step.AddSubview(_stepTitle);
            _step.AddSubview(_stepBody);
            _step.AddSubview(_stepProgress);
            _step.AddSubview(_stepCancel);
            View.AddSubview(_step);
            _choices.AddSubview(_choicesTitle);
            _choices.AddSubview(_choicesText);
            _choices.AddSubview(_rows);
            _choices.AddSubview(_choicesDone);
            _choices.AddSubview(_choicesExit);
            View.AddSubview(_choices);
            // Both spinners animate from load on, so their hidden state alone decides whether they
            // show.
            _waiting.StartAnimation(null);
            _stepProgress.StartAnimation(null);
            Refresh();
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Set before RaiseDialogs, so dialogs raised while the page was hidden show now.
            _shown = true;
            RaiseDialogs();
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            _shown = false;
            // Clearing lets every dialog that is still raised show again on the next appearance.
            _raised.Clear();
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Rows are rebuilt when their source or the choices panel's visibility changes, even
            // before the view loads, since _rows exists from construction.
            if (e.PropertyName == nameof(ProductMaintenanceViewModel.AllRowsSource) || e.PropertyName == nameof(ProductMaintenanceViewModel.ShowManualAlignmentChoicesDialog))
            {
                MakeRows();
            }
            // Refresh sets titles and hidden states, so it waits for the view; LoadView runs it
            // once itself.
            if (IsViewLoaded)
            {
                Refresh();
            }
            RaiseDialogs();
        }

        private void Refresh()
        {
            var ready = !_vm.WaitingForData;
            _waiting.Hidden = ready;
            _align.Title = _vm.AlignButtonTitleText ?? string.Empty;
            // Each body label copies its button's hidden state, so the button is set first.
            _align.Hidden = !ready || !_vm.ShowAlignmentButton;
            _alignBody.StringValue = _vm.AlignButtonTitleBody ?? string.Empty;
            _alignBody.Hidden = _align.Hidden;
            _clean.Title = _vm.PenCleaningButtonTitleText ?? string.Empty;
            _clean.Hidden = !ready || !_vm.ShowPenCleaningButton;
            _cleanBody.StringValue = _vm.PenCleaningButtonBodyText ?? string.Empty;
            _cleanBody.Hidden = _clean.Hidden;
            _notSupported.StringValue = _vm.MaintenanceNotSupportedText ?? string.Empty;
            _notSupported.Hidden = !ready || !_vm.ShowMaintenanceOperationsNotSupported;
            // The in-page step shows only for an info dialog with progress; without progress, the
            // same dialog becomes ResultAlert.
            _step.Hidden = !_vm.ShowInfoDialog || !_vm.ShowProgress;
            _stepTitle.StringValue = _vm.InfoMessageTitle ?? string.Empty;
            _stepBody.StringValue = _vm.InfoMessageBody ?? string.Empty;
            _stepCancel.Title = _vm.CancelText ?? string.Empty;
            _stepCancel.Hidden = !_vm.ShowCancelButton;
            _choices.Hidden = !_vm.ShowManualAlignmentChoicesDialog;
            _choicesTitle.StringValue = _vm.ManualAlignmentTitleText ?? string.Empty;
            // ManualAlignmentText1 is appended as it is, and string concatenation turns a null
            // into nothing.
            _choicesText.StringValue = (_vm.ManualAlignmentText ?? string.Empty) + _vm.ManualAlignmentText1;
            _choicesDone.Title = _vm.ManualAlignmentDoneText ?? string.Empty;
            _choicesExit.Title = _vm.ManualAlignmentExitText ?? string.Empty;
        }

        /// <summary>
        /// A popup for each row of patterns, with none chosen ("-") until the user picks the row's
        /// selection.
        /// </summary>
        private void MakeRows()
        {
            // Old popups are removed first, so a rebuild replaces the rows rather than adding to
            // them.
            foreach (var view in _rows.Subviews)
            {
                view.RemoveFromSuperview();
            }
            foreach (var row in _vm.AllRowsSource)
            {
                var popup = new NSPopUpButton { Identifier = "Row" + row.RowLabel };
                popup.AddItems(new[] { "-" }.Concat(row.ChoicesList.Select(c => c.EnglishString)).ToArray());
                // Position 0 is "-", so choice i sits at position i + 1, and a selection not in
                // the list gives IndexOf -1 and selects "-". For example, with choices [A, B, C]
                // and B chosen, position 2 is selected.
                popup.SelectItem(row.ChoicesList.IndexOf(row.UserSelection) + 1);
                // Maps the position back the other way. Position 2 gives choice 1 (B). "-" gives
                // -1, ElementAtOrDefault returns null, and the row gets a new PatternIdentifier.
                popup.Activated += (sender, e) => row.UserSelection = row.ChoicesList.ElementAtOrDefault((int)popup.IndexOfSelectedItem - 1) ?? new PatternIdentifier();
                _rows.AddSubview(popup);
            }
        }

        /// <summary>
        /// Shows each dialog the view model has raised since it was last hidden, once the work at hand
        /// is done.
        /// </summary>
        private void RaiseDialogs()
        {
            foreach (var dialog in _dialogs)
            {
                // A false condition drops the dialog from _raised, so its next raise counts as
                // new.
                if (!dialog.Value())
                {
                    _raised.Remove(dialog.Key);
                }
                else if (_shown && _raised.Add(dialog.Key))
                {
                    // Add returns false for a dialog already posted, so repeated change events for
                    // the same raise post it only once.
                    BeginInvokeOnMainThread(async () =>
                    {
                        // Checked again when the posted block runs, because the page may have gone
                        // or the view model may have dropped the dialog in between.
                        if (_shown && dialog.Value())
                        {
                            // The builder runs here, so the alert carries the texts and buttons
                            // current at the moment it shows.
                            await DisplayAlert(dialog.Key());
                        }
                    });
                }
            }
        }

        private AlertArguments ErrorAlert()
        {
            var args = new AlertArguments(AlertStyle.Error, _vm.ErrorTitle, _vm.ErrorMessage);
            // Error buttons are added only where the view model flags them, always in the order
            // Retry, Cancel, Close.
            AddButton(args, _vm.ShowErrorRetryButton, _vm.RetryText, _vm.ErrorDialogRetryCommand);
            AddButton(args, _vm.ShowErrorCancelButton, _vm.CancelText, _vm.ErrorDialogCancelCommand);
            AddButton(args, _vm.ShowErrorCloseButton, _vm.CloseText, _vm.ErrorDialogCloseCommand);
            return args;
        }

        private AlertArguments ResultAlert()
        {
            var args = new AlertArguments(AlertStyle.Information, _vm.InfoMessageTitle, _vm.InfoMessageBody);
            AddButton(args, true, _vm.CloseText, _vm.InfoDialogCloseCommand);
            return args;
        }

        private AlertArguments CleanLevelAlert()
        {
            var args = new AlertArguments(AlertStyle.Information, _vm.CleanLevelTitleText, _vm.CleanLevelText1);
            AddButton(args, true, _vm.CleanLevelButtonLevelText, _vm.CleanLevelDialogLevelCommand);
            AddButton(args, true, _vm.CleanLevelButtonDoneText, _vm.CleanLevelDialogDoneCommand);
            return args;
        }

        private AlertArguments SemiAutoAlert()
        {
            // The step text and the level text are joined with a line break into one body.
            var args = new AlertArguments(AlertStyle.Information, _vm.SemiAutoLevelTitleText, _vm.SemiAutoStepText + "\n" + _vm.SemiAutoLevelText1);
            AddButton(args, true, _vm.SemiAutoLevelButtonLevelText, _vm.SemiAutoLevelDialogLevelCommand);
            AddButton(args, true, _vm.SemiAutoLevelButtonNextOrExitText, _vm.SemiAutoLevelDialogNexOrExitCommand);
            AddButton(args, true, _vm.GetString("Back"), _vm.SemiAutoLevelDialogBackCommand);
            return args;
        }

        private AlertArguments ScanErrorAlert()
        {
            var args = new AlertArguments(AlertStyle.Error, _vm.ScanErrorTitleText, _vm.ScanErrorBodyText);
            AddButton(args, true, _vm.ScanErrorBackButtonText, _vm.ScanErrorDialogBackCommand);
            return args;
        }

        private static void AddButton(AlertArguments args, bool shown, string title, BindableCommand command)
        {
            if (shown)
            {
                // The first button added becomes Primary and the rest Secondary, and each button's
                // tag is its position. For example, with only Cancel and Close flagged, Cancel is
                // Primary with tag 0 and Close is Secondary with tag 1. The callback ignores the
                // result and runs the command.
                args.AddButton(args.Buttons.Count == 0 ? AlertButtonStyle.Primary : AlertButtonStyle.Secondary, title, args.Buttons.Count, callback: result => command.Execute());
            }
        }
    }
}
