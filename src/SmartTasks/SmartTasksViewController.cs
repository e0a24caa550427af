/*
 * Hosts the Smart Tasks list and detail controllers as children over one shared view model, and
 * turns the view model's modal flags into dialogs. Each modal is keyed by the name of its flag
 * property. When that property changes, the matching action is queued on the main thread and shows
 * its dialog only if the flag is still true when it runs. On appearance every modal is queued the
 * same way, so a flag set before the page appeared still shows. Alert button titles are resource
 * ids; the first button is primary, the rest secondary, and each runs its command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.SmartTasks;

namespace SmartTasks
{
    /// <summary>
    /// The Smart Tasks page: the list (HomeMasterViewController) beside the detail side, a busy
    /// indicator, and the page's modals: the welcome in its dialog window, the others as alerts
    /// whose buttons run the view model's commands. As the storyboard would, it connects the
    /// list's sort button to the sort segue.
    /// </summary>
    public class SmartTasksViewController : SmartTasksBaseController
    {
        private readonly HomeMasterViewController _master = new HomeMasterViewController();
        private readonly SmartTaskDetailViewController _detail;
        private readonly NSView _masterSide = new NSView { Identifier = "Master" };
        private readonly NSProgressIndicator _busy = new NSProgressIndicator { Identifier = "Busy" };
        private readonly Dictionary<string, Action> _modals;

        public SmartTasksViewController(SmartTasksMainViewModel vm)
        {
            VM = vm;
            Name = _resourceInstance.GetString("SmartTasksExtDisplayNameId");
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _master.VM = vm;
            _detail = new SmartTaskDetailViewController(vm);
            // Whatever event the list raises, the busy indicator is re-synced with IsBusy, and the
            // event's arguments are not used.
            _master.SmartTasksEvent += (viewEvent, fromMaster, value, param) => _busy.Hidden = !VM.IsBusy;
            // Both children share vm, so a change made through the list reaches the detail side
            // through the same view model's events.
            AddChildViewController(_master);
            AddChildViewController(_detail);
            // Keys come from nameof and are matched against PropertyName in VM_PropertyChanged. A
            // property with no entry shows nothing.
            _modals = new Dictionary<string, Action>
            {
                [nameof(VM.ShowWelcomeModal)] = When(() => VM.ShowWelcomeModal, ShowWelcome),
                [nameof(VM.ShowSignInModal)] = When(() => VM.ShowSignInModal,
                    () => Modal("SignInModalTitle", "SignInModalText",
                        ("SignInButton", VM.SignInModalSignInCmd), ("Cancel", VM.SignInModalCancelCmd))),
                [nameof(VM.ShowSignInErrorModal)] = When(() => VM.ShowSignInErrorModal,
                    () => Modal("Error_Title", VM.ShowTimeCheckError ? "ErrorTimeCheckMsg" : "ErrorSignInMsg",
                        ("Retry", VM.SignInErrorModalRetryCmd), ("Cancel", VM.SignInErrorModalCancelCmd))),
                [nameof(VM.ShowErrorUnrecoverableModal)] = When(() => VM.ShowErrorUnrecoverableModal,
                    () => Alert(VM.ErrorTitleText, VM.ErrorBodyText, ("OK", VM.ErrorModalOkCmd))),
                [nameof(VM.ShowErrorRecoverableModal)] = When(() => VM.ShowErrorRecoverableModal,
                    () => Alert(VM.ErrorTitleText, VM.ErrorBodyText, ("Retry", VM.ErrorModalRetryCmd), ("Cancel", VM.ErrorModalCancelCmd))),
                [nameof(VM.ShowDeleteShortcutModal)] = When(() => VM.ShowDeleteShortcutModal,
                    () => Alert(_resourceInstance.GetString("DeleteSmartTaskTitle"),
                        string.Format(_resourceInstance.GetString("DeleteSmartTaskText"), VM.SelectedShortcut?.Title),
                        ("Delete.Text", VM.DeleteShortcutCommand), ("Cancel", VM.DeleteCancelModalBtnClickCmd))),
                [nameof(VM.ShowExitWithoutSavingModal)] = When(() => VM.ShowExitWithoutSavingModal,
                    () => Modal("ExitWithoutSavingTitle", "ExitWithoutSavingText",
                        ("Yes", VM.ExitWithoutSavingModalYesClickCmd), ("No", VM.ExitWithoutSavingModalNoClickCmd))),
                [nameof(VM.ShowShortcutCreateSuccessModal)] = When(() => VM.ShowShortcutCreateSuccessModal,
                    () => Modal("SmartTaskCreatedTitle", "FirstSmartTaskCreatedText", ("OK", VM.FirstSmartTaskCreationModalOkCmd))),
                [nameof(VM.ShowShortcutCreateSuccessModalExtDialog)] = When(() => VM.ShowShortcutCreateSuccessModalExtDialog,
                    () => Modal("SmartTaskCreatedTitle", "SmartTaskCreatedText", ("StartSmartTask", VM.SaveModalSmartTaskStartBtnCmd),
                        ("Continue.Content", VM.SaveModalSmartTaskContinueBtnCmd), ("BackToSmartTasks", VM.SaveModalSmartTaskBackBtnCmd),
                        ("HomeButton", VM.SaveModalSmartTaskHomeBtnCmd))),
                [nameof(VM.ShowSavedShortcutModal)] = When(() => VM.ShowSavedShortcutModal,
                    () => Modal("SmartTaskSavedTitle", "SmartTaskSavedText", ("OK", VM.SaveModalSmartTaskBackBtnCmd))),
                [nameof(VM.ShowPrinterValidationErrorModal)] = When(() => VM.ShowPrinterValidationErrorModal,
                    () => PrinterModal(VM.PvemErrorTitle, VM.PvemErrorText)),
                [nameof(VM.ShowCancelPrintErrorModal)] = When(() => VM.ShowCancelPrintErrorModal,
                    () => PrinterModal(_resourceInstance.GetString("ErrorPrinting"), _resourceInstance.GetString("ErrorPrintingSmartTaskMsg"))),
                [nameof(VM.ShowInvalidRecipientsModal)] = When(() => VM.ShowInvalidRecipientsModal,
                    () => Modal("Error_Title", "ErrorInvalidRecipientsMsg", ("OK", VM.InvalidRecipientsModalOkCmd))),
                [nameof(VM.ShowEmptyRecipientsModal)] = When(() => VM.ShowEmptyRecipientsModal,
                    () => Modal("Error_Title", "ErrorEmptyRecipientsMsg", ("OK", VM.EmptyEmailRecipientModalOkCmd))),
                [nameof(VM.ShowEmptyEmailSubjectValidationModal)] = When(() => VM.ShowEmptyEmailSubjectValidationModal,
                    () => Modal("Error_Title", "ErrorEmptySubjectMsg", ("OK", VM.EmptyEmailSubjectModalOkCmd))),
                [nameof(VM.ShowShortcutExistsModal)] = When(() => VM.ShowShortcutExistsModal,
                    () => Modal("Error_Title", "ErrorSmartTaskExistsMsg", ("OK", VM.SmartTaskExistsModalOkCmd))),
                [nameof(VM.ShowEmptySmartTaskTitleModal)] = When(() => VM.ShowEmptySmartTaskTitleModal,
                    () => Modal("Error_Title", "ErrorEmptyTitleMsg", ("OK", VM.EmptySmartTaskTitleOkCmd)))
            };
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            // The indicator animates from load onward, and its visibility alone shows whether work
            // is in progress.
            _busy.StartAnimation(this);
            _busy.Hidden = !VM.IsBusy;
            View.AddSubview(_busy);
            // The list's view is placed on the master side here. ShowList re-adds it later only if
            // it has been removed and Smart Tasks exist.
            _masterSide.AddSubview(_master.View);
            View.AddSubview(_masterSide);
            View.AddSubview(_detail.View);
            // Reading _master.View loads the list's view. First throws if that view has no direct
            // NSButton subview whose identifier is SortBtn.
            var sort = _master.View.Subviews.OfType<NSButton>().First(b => b.Identifier == "SortBtn");
            // The segue is performed on the list controller, with the sort button as its sender.
            sort.Activated += (sender, e) => _master.PerformSegue("SmartTaskSortSegue", sort);
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            VM.PropertyChanged += VM_PropertyChanged;
            // Runs on every appearance, so a list that was removed while the page was hidden
            // returns when there are Smart Tasks.
            ShowList();
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            foreach (var modal in _modals.Values)
            {
                // Each modal is queued here rather than run, and its When guard lets only flags
                // that are already set show. With only ShowSignInModal true, exactly one alert
                // appears.
                BeginInvokeOnMainThread(modal);
            }
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            // Flag changes that happen while the page is hidden are picked up by the queued checks
            // in ViewDidAppear.
            VM.PropertyChanged -= VM_PropertyChanged;
        }

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The two list flags are not modal keys, so a property goes down at most one branch.
            if (_modals.TryGetValue(e.PropertyName, out var modal))
            {
                // Shown once the view model's step is done, as the modal would show on the next
                // turn of the run loop.
                BeginInvokeOnMainThread(modal);
            }
            else if (e.PropertyName == nameof(VM.ShowMyShortcutsView) || e.PropertyName == nameof(VM.ShowEmptyShortcuts))
            {
                ShowList();
            }
        }

        /// <summary>
        /// The list leaves the page when it empties; it comes back with the Smart Tasks.
        /// </summary>
        private void ShowList()
        {
            // Adds the list back only when it has no superview and VM.Shortcuts has at least one
            // entry. With zero Smart Tasks nothing changes.
            if (_master.View.Superview == null && VM.Shortcuts.Any())
            {
                _masterSide.AddSubview(_master.View);
            }
        }

        /// <summary>
        /// Shows the modal while its flag is still set.
        /// </summary>
        private static Action When(Func<bool> shown, Action show)
        {
            return () =>
            {
                // The flag is read when the queued action runs, not when it was queued. A flag set
                // and cleared again before that shows nothing.
                if (shown())
                {
                    show();
                }
            };
        }

        private void ShowWelcome()
        {
            var dialog = new SmartTaskDialogWindowController();
            dialog.ContentViewController = new SmartTaskAwarenessDialogViewController(VM);
            // The welcome opens in its own dialog window rather than as an alert, with the
            // awareness dialog as its content.
            dialog.ShowWindow(this);
        }

        private void PrinterModal(string title, string text)
        {
            var buttons = new List<(string, ICommand)>();
            // The skip and home buttons appear only when their flags are set, and Cancel is always
            // added last. With both flags off, Cancel is the only button and so the primary one.
            if (VM.ShowPvemSkipButton)
            {
                buttons.Add(("SkipPrint", VM.PvemSkipPrintClickCmd));
            }
            if (VM.ShowPvemHomeButton)
            {
                buttons.Add(("HomeButton", VM.PvemHomeClickCmd));
            }
            buttons.Add(("Cancel", VM.PvemCancelClickCmd));
            Alert(title, text, buttons.ToArray());
        }

        private void Modal(string titleId, string textId, params (string TitleId, ICommand Command)[] buttons)
        {
            // Both title and text are looked up as resource ids, whereas Alert shows its title and
            // text exactly as given.
            Alert(_resourceInstance.GetString(titleId), _resourceInstance.GetString(textId), buttons);
        }

        /// <summary>
        /// An alert whose buttons (their titles by resource id) run the commands.
        /// </summary>
        private void Alert(string title, string text, params (string TitleId, ICommand Command)[] buttons)
        {
            var alert = new AlertArguments(AlertStyle.Informational, title, text);
            foreach (var (titleId, command) in buttons)
            {
                // The button count before adding gives each button's index: the first button gets
                // 0 and Primary, later ones 1, 2 and so on with Secondary. Each callback runs its
                // command with a null parameter and does not use the result.
                alert.AddButton(alert.Buttons.Count == 0 ? AlertButtonStyle.Primary : AlertButtonStyle.Secondary, _resourceInstance.GetString(titleId), alert.Buttons.Count,
                    callback: result => command.Execute(null));
            }
            DisplayAlert(alert);
        }
    }
}
