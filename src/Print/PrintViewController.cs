/*
 * Builds an AppKit print page over PrintIppViewModel for one file. The constructor makes the
 * controls with handlers that write back to the view model. LoadView lays out the controls and
 * adds popups through Choice, and each popup registers a refresh action. Refresh copies the view
 * model's state into every control, and it runs after each view model property change while the
 * page is visible, after loading and after user actions. ViewWillAppear subscribes to changes and
 * loads once; ViewDidDisappear unsubscribes and cleans up. Print may install a print queue, then
 * polls the job through FollowJob.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.IppPrintVm;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Storage;

namespace Print
{
    /// <summary>
    /// The print page for one file: its preview (a document page by page, drawn again when the paper,
    /// orientation, fit or borders change), the choices of the job (paper, type, source, quality,
    /// colour, orientation, sides, pages, copies; for a photo its size and fit; borderless and private
    /// pickup where the printer offers them; custom paper sizes where it takes them), the password of a
    /// locked PDF, and Print, Cancel and Done. Print to a printer the computer has no print queue for
    /// first asks to install one. The page loads the printer's settings and the file when it appears.
    /// </summary>
    public class PrintViewController : BaseViewController
    {
        private readonly PrintIppViewModel _vm;
        private readonly IHPFile _file;
        private readonly Action _goBack;
        private readonly NSTextField _fileName = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _status = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _pageCount = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _preview = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _rangeError = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _copies = new NSTextField { Identifier = "Copies" };
        private readonly NSTextField _pageRange = new NSTextField { Identifier = "PageRange" };
        private readonly NSSecureTextField _password = new NSSecureTextField { Identifier = "Password" };
        private readonly NSTextField _passwordError = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _customWidth = new NSTextField { Identifier = "CustomWidth" };
        private readonly NSTextField _customHeight = new NSTextField { Identifier = "CustomHeight" };
        private readonly NSTextField _customWidthError = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _customHeightError = NSTextField.CreateLabel(string.Empty);
        private readonly NSProgressIndicator _waiting = new NSProgressIndicator { Identifier = "Waiting", Indeterminate = true };
        /// <summary>
        /// Holds the actions added by Choice and LoadView that refill, select, hide or enable each
        /// popup; Refresh runs them all, keeping every popup in step with its collection and
        /// selection.
        /// </summary>
        private readonly List<Action> _refreshChoices = new List<Action>();
        private readonly NSButton _print;
        private readonly NSButton _cancel;
        private readonly NSButton _done;
        private readonly NSButton _previous;
        private readonly NSButton _next;
        private readonly NSButton _customSizeLink;
        private readonly NSButton _addCustomSize;
        private readonly NSButton _cancelCustomSize;
        private readonly NSButton _deleteCustomSize;
        /// <summary>
        /// Set on the first ViewWillAppear, so Load runs once per controller even when the page
        /// appears again.
        /// </summary>
        private bool _loaded;

        public PrintViewController(PrintIppViewModel vm, IHPFile file, Action goBack)
        {
            _vm = vm;
            _file = file;
            _goBack = goBack;
            Name = vm.PrintButtonName;
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _fileName.Identifier = "FileName";
            _status.Identifier = "Status";
            _pageCount.Identifier = "PageCount";
            _preview.Identifier = "Preview";
            _rangeError.Identifier = "PageRangeError";
            // The print button name also names the page and titles the timeout and size-limit
            // alerts.
            _print = NSButton.CreateButton(vm.PrintButtonName, Print);
            _print.Identifier = "Print";
            _cancel = NSButton.CreateButton("Cancel", async () => await _vm.CancelJobAsync());
            _cancel.Identifier = "Cancel";
            _done = NSButton.CreateButton("Done", () => _goBack());
            _done.Identifier = "Done";
            _previous = NSButton.CreateButton("<", _vm.HandleLeftArrowClick);
            _previous.Identifier = "PreviousPage";
            _next = NSButton.CreateButton(">", _vm.HandleRightArrowClick);
            _next.Identifier = "NextPage";
            // A copies value that is not a positive ushort, such as "0", "-1" or "70000", keeps
            // the current count, while "3" sets it to 3; the next Refresh writes the view model's
            // count back into the field.
            _copies.EditingEnded += (sender, e) => _vm.NumberOfCopies = ushort.TryParse(_copies.StringValue, out var copies) && copies > 0 ? copies : _vm.NumberOfCopies;
            // The range text is passed on as typed; the view model judges it, and its error shows
            // in _rangeError.
            _pageRange.EditingEnded += (sender, e) => _vm.PageRange = _pageRange.StringValue;
            _password.PlaceholderString = vm.GetString("Password");
            // Finishing an edit in the password field tries the password on the PDF at once.
            _password.EditingEnded += (sender, e) => Unlock();
            _passwordError.Identifier = "PasswordError";
            _customSizeLink = NSButton.CreateButton(vm.CustomSizeLink, async () => await _vm.AddCustomSizeLinkHandler());
            _customSizeLink.Identifier = "CustomSizeLink";
            _customWidth.PlaceholderString = vm.CustomSizeWidthPlaceholderText;
            // The typed width goes to the view model's change handler, and the value it returns,
            // not the raw text, becomes CustomSizeWidth; height works the same way below.
            _customWidth.EditingEnded += async (sender, e) => _vm.CustomSizeWidth = await _vm.CustomSizeWidthChangeHandler(_customWidth.StringValue);
            _customHeight.PlaceholderString = vm.CustomSizeHeightPlaceholderText;
            _customHeight.EditingEnded += async (sender, e) => _vm.CustomSizeHeight = await _vm.CustomSizeHeightChangeHandler(_customHeight.StringValue);
            _customWidthError.Identifier = "CustomWidthError";
            _customHeightError.Identifier = "CustomHeightError";
            _addCustomSize = NSButton.CreateButton("Add", async () =>
            {
                await _vm.CustomSizeAddHandler();
                // The preview is redrawn only after the add completes; Delete below does the same
                // after removing a size.
                await _vm.RecreatePreview(true);
            });
            _addCustomSize.Identifier = "AddCustomSize";
            _cancelCustomSize = NSButton.CreateButton("Cancel", async () => await _vm.AddCustomSizeCancelHandler());
            _cancelCustomSize.Identifier = "CancelCustomSize";
            _deleteCustomSize = NSButton.CreateButton("Delete", async () =>
            {
                await _vm.DeleteCustomSizeHandler();
                await _vm.RecreatePreview(true);
            });
            _deleteCustomSize.Identifier = "DeleteCustomSize";
        }

        public override void LoadView()
        {
            // Uses a fixed 1024 by 700 root view.
            View = new NSView(new CGRect(0, 0, 1024, 700));
            foreach (var view in new NSView[] { _fileName, _waiting, _status, _password, _passwordError, _preview, _pageCount, _previous, _next })
            {
                View.AddSubview(view);
            }
            Choice("Paper", () => _vm.MediaSizeCollection, s => s.LocalizedName, () => _vm.MediaSize, s => _vm.MediaSize = s, true);
            foreach (var view in new NSView[] { _customSizeLink, _customWidth, _customWidthError, _customHeight, _customHeightError, _addCustomSize, _cancelCustomSize, _deleteCustomSize })
            {
                View.AddSubview(view);
            }
            // Photo size and fit are offered only for photo jobs, borderless only when the printer
            // makes it available, and pages only for document jobs; in the other cases an empty
            // collection makes Choice hide the popup.
            Choice("PhotoSize", () => _vm.JobType == PrintingJobType.Photo ? _vm.PhotoSizeCollection : new System.Collections.ObjectModel.ObservableCollection<IIppPhotoSize>(), s => s.LocalizedName, () => _vm.PhotoSize, s => _vm.PhotoSize = s);
            Choice("PaperType", () => _vm.MediaTypeCollection, s => s.LocalizedName, () => _vm.MediaType, s => _vm.MediaType = s);
            Choice("Tray", () => _vm.MediaSourceCollection, s => s.LocalizedName, () => _vm.MediaSource, s => _vm.MediaSource = s);
            Choice("Quality", () => _vm.PrintQualityCollection, s => s.LocalizedName, () => _vm.PrintQuality, s => _vm.PrintQuality = s);
            Choice("Color", () => _vm.ColorModeCollection, s => s.LocalizedName, () => _vm.ColorMode, s => _vm.ColorMode = s);
            Choice("Orientation", () => _vm.OrientationCollection, s => s.LocalizedName, () => _vm.Orientation, s => _vm.Orientation = s, true);
            Choice("Sides", () => _vm.DuplexPrintingCollection, s => s.LocalizedName, () => _vm.DuplexPrinting, s => _vm.DuplexPrinting = s);
            Choice("Fit", () => _vm.JobType == PrintingJobType.Photo ? _vm.FitPageCollection : new System.Collections.ObjectModel.ObservableCollection<IIppFitPage>(), s => s.LocalizedName, () => _vm.FitPage, s => _vm.FitPage = s, true);
            Choice("Borderless", () => _vm.BorderlessOptionAvailable ? _vm.BorderLessOptionCollection : new System.Collections.ObjectModel.ObservableCollection<IIppBorderLessMode>(), s => s.LocalizedName, () => _vm.BorderLessMode, s => _vm.BorderLessMode = s, true);
            // The selection is cast to IppPrivatePickupMode and passed to the view model's handler
            // rather than set through a property.
            var privatePickup = Choice("PrivatePickup", () => PrivatePickupOffered ? _vm.PrivatePickupOptionCollection : new System.Collections.ObjectModel.ObservableCollection<IIppPrivatePickupMode>(), s => s.LocalizedName, () => _vm.PrivatePickupOption, async s => await _vm.PrivatePickupComboSelChangeHandler((IppPrivatePickupMode)s));
            // An extra refresh action enables or disables this popup from
            // PrivatePickupOptionEnable, apart from Choice's hiding when the list is empty.
            _refreshChoices.Add(() => privatePickup.Enabled = _vm.PrivatePickupOptionEnable);
            Choice("Pages", () => _vm.JobType == PrintingJobType.Document ? _vm.RangePrintingCollection : new System.Collections.ObjectModel.ObservableCollection<IIppRangePrinting>(), s => s.LocalizedName, () => _vm.RangePrinting, s => _vm.RangePrinting = s);
            foreach (var view in new NSView[] { _pageRange, _rangeError, _copies, _print, _cancel, _done })
            {
                View.AddSubview(view);
            }
            // The first Refresh fills every control and popup from the view model's current state,
            // before anything is loaded.
            Refresh();
        }

        /// <summary>
        /// Private pickup is chosen on a printer of the signed-in user's account, whose jobs the cloud can
        /// hold.
        /// </summary>
        private bool PrivatePickupOffered => _vm.PrivatePickupOptionAvailable && _vm.RemotePrintHelper.RemotePrinter != null;

        public override async void ViewWillAppear()
        {
            base.ViewWillAppear();
            // The handler is added on every appearance and removed in ViewDidDisappear, so each
            // visible period holds one subscription.
            _vm.PropertyChanged += Vm_PropertyChanged;
            if (!_loaded)
            {
                _loaded = true;
                await Load();
            }
        }

        public override async void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            _vm.PropertyChanged -= Vm_PropertyChanged;
            // Cleanup is awaited on every disappearance, while Load, guarded by _loaded, runs on
            // the first appearance only.
            await _vm.Cleanup();
        }

        /// <summary>
        /// The printer's settings, then the file copied and previewed with them.
        /// </summary>
        private async Task Load()
        {
            // Settings are loaded first, because the private pickup check and the preview both
            // read the printer's options loaded here.
            await _vm.InitializeSettings();
            if (PrivatePickupOffered)
            {
                // When private pickup is offered, the current option is applied once through the
                // same handler the popup uses.
                await _vm.PrivatePickupComboSelChangeHandler((IppPrivatePickupMode)_vm.PrivatePickupOption);
            }
            // The file is copied into local storage, and the preview works from that copy at
            // LocalPrintFilePath, not from _file.
            await _vm.CopyFileTolocalStorage(_file);
            _vm.CurrentFileName = _file.Name;
            var local = (HPFile)await HPFile.FromPathAsync(_vm.LocalPrintFilePath);
            // Unlock makes this same call again with a fresh copy once a locked PDF opens.
            await _vm.PrintAsync(_vm.JobType, local);
            Refresh();
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change refreshes the whole page before any prompt is considered.
            Refresh();
            switch (e.PropertyName)
            {
                // Each case matches only when its flag has turned true; when a prompt is dismissed
                // it sets the flag back to false, and the change that raises then fails the when
                // clause, so the prompt is not shown twice.
                case nameof(PrintIppViewModel.ShowPrintTimeOut) when _vm.ShowPrintTimeOut:
                    AskRetry();
                    break;
                case nameof(PrintIppViewModel.ShowErrorPrompt) when _vm.ShowErrorPrompt:
                    Tell(_vm.FormatErrorStringTitle, _vm.FormatErrorString, () => _vm.ShowErrorPrompt = false);
                    break;
                case nameof(PrintIppViewModel.ShowPrintingFailed) when _vm.ShowPrintingFailed:
                    Tell(_vm.PrintStatusText, _vm.StatusMessage, () => _vm.ShowPrintingFailed = false);
                    break;
                case nameof(PrintIppViewModel.ShowPasswordNotSupportedPrompt) when _vm.ShowPasswordNotSupportedPrompt:
                    Tell(_vm.PwdNotSupportedTitle, _vm.PwdNotSupportedMessage, () => _vm.ShowPasswordNotSupportedPrompt = false);
                    break;
                case nameof(PrintIppViewModel.ShowRemotePrintSizeLimit) when _vm.ShowRemotePrintSizeLimit:
                    Tell(_vm.PrintButtonName, _vm.RemotePrintSizeLimitMessage, () => _vm.ShowRemotePrintSizeLimit = false);
                    break;
            }
        }

        private void Refresh()
        {
            _fileName.StringValue = _vm.CurrentFileName ?? string.Empty;
            _status.StringValue = _vm.StatusMessage ?? string.Empty;
            _pageCount.StringValue = _vm.PageCountMessage ?? string.Empty;
            var image = _vm.BmpImageSource as NSImage;
            // Describes the preview by its size in text, truncated by the casts; for example, an
            // image of 612.7 by 792.3 shows "Preview 612x792", and an image that is missing or not
            // an NSImage shows nothing.
            _preview.StringValue = image == null ? string.Empty : $"Preview {(int)image.Size.Width}x{(int)image.Size.Height}";
            _rangeError.StringValue = _vm.ShowPageRangeError ? _vm.PageRangeErrorMessage ?? string.Empty : string.Empty;
            _copies.StringValue = _vm.NumberOfCopies.ToString();
            _pageRange.StringValue = _vm.PageRange ?? string.Empty;
            // The range field shows only when the selected pages option has the IPP identifier
            // "range"; with no selection, the null comparison hides the field.
            _pageRange.Hidden = _vm.RangePrinting?.IppIdentifier != "range";
            _password.Hidden = _passwordError.Hidden = !_vm.PasswordBoxEnabled;
            _passwordError.StringValue = _vm.ShowPasswordError ? _vm.GetString("IppPrint_WrongPassword") : string.Empty;
            // The link hides while the add-size grid is open, so either the link or the grid's
            // width, height, error, Add and Cancel controls are showing.
            _customSizeLink.Hidden = !_vm.ShowCustomSizeOption || _vm.ShowAddCustomSizeGrid;
            _customWidth.Hidden = _customHeight.Hidden = _customWidthError.Hidden = _customHeightError.Hidden = _addCustomSize.Hidden = _cancelCustomSize.Hidden = !_vm.ShowAddCustomSizeGrid;
            _customWidthError.StringValue = _vm.ShowCustomWidthMismatch ? _vm.CustomWidthMismatchMessage ?? string.Empty : string.Empty;
            _customHeightError.StringValue = _vm.ShowCustomHeightMismatch ? _vm.CustomHeightMismatchMessage ?? string.Empty : string.Empty;
            // Delete shows only when the selected paper matches a custom size by IPP identifier.
            _deleteCustomSize.Hidden = !_vm.CustomSizeCollection.Any(s => s.IppIdentifier == _vm.MediaSize?.IppIdentifier);
            // The page arrows show with two or more pages; a null page list counts as zero.
            _previous.Hidden = _next.Hidden = (_vm.DocPageList?.Count ?? 0) < 2;
            _print.Enabled = _vm.IsPrintEnabled;
            // Print and Done are never both shown, because IsDoneVisible hides the one and shows
            // the other.
            _print.Hidden = _vm.IsDoneVisible;
            _cancel.Hidden = !_vm.IsCancelVisible;
            _cancel.Enabled = _vm.IsCancelEnabled;
            _done.Hidden = !_vm.IsDoneVisible;
            if (_vm.WaitingForData)
            {
                _waiting.StartAnimation(null);
            }
            else
            {
                _waiting.StopAnimation(null);
            }
            foreach (var refresh in _refreshChoices)
            {
                refresh();
            }
        }

        /// <summary>
        /// A popup of the view model's choices, showing and setting its selection; the preview is drawn
        /// again after a choice that changes it.
        /// </summary>
        private NSPopUpButton Choice<T>(string identifier, Func<IList<T>> items, Func<T, string> title, Func<T> selected, Action<T> select, bool redraw = false)
        {
            var popup = new NSPopUpButton { Identifier = identifier };
            popup.Activated += async (sender, e) =>
            {
                // The popup index picks an item from the current collection; an index of -1, or
                // one past the end, gives default(T), which is still passed to select.
                select(items().ElementAtOrDefault((int)popup.IndexOfSelectedItem));
                if (redraw)
                {
                    // Only the paper, orientation, fit and borderless popups pass redraw as true.
                    await _vm.RecreatePreview(true);
                }
            };
            _refreshChoices.Add(() =>
            {
                var titles = items().Select(title).ToArray();
                // Items are replaced only when the titles differ, so a refresh with the same list
                // keeps the popup's items and only updates the selection.
                if (!popup.ItemTitles().SequenceEqual(titles))
                {
                    popup.RemoveAllItems();
                    popup.AddItems(titles);
                }
                // The index is -1 when the current selection is not in the collection.
                popup.SelectItem(items().IndexOf(selected()));
                // An empty collection hides the popup, which is how the job-type and availability
                // checks in LoadView take a choice off the page.
                popup.Hidden = titles.Length == 0;
            });
            View.AddSubview(popup);
            return popup;
        }

        /// <summary>
        /// Prints, after installing the printer's print queue where the computer has none; then follows
        /// the job. Settings the printer can't print together stop it with their status; a file too large
        /// for the cloud says so and goes back.
        /// </summary>
        private async void Print()
        {
            // Settings that fail verification stop the print here, and Refresh shows the status
            // the check left behind.
            if (!_vm.VerifySettingsSelection())
            {
                Refresh();
                return;
            }
            // The file size is checked only for remote printing; a file over the limit waits until
            // the view model's size-limit message is dismissed, then leaves the page.
            if (_vm.RemotePrintHelper.ShouldPrintRemotely() && !await _vm.ValidateSelectedFileSize(_file))
            {
                await _vm.WaitForRemotePrintSizeLimitMessageDismiss();
                _goBack();
                return;
            }
            var device = _vm.RemotePrintHelper.CurrentDevice;
            // A printer that is not remote and has no system print queue must get one installed
            // first; a declined or failed install ends Print without printing.
            if (device != null && !device.IsRemotePrinter && device.Discovery.SystemDevices.Count == 0 && !await Install(device))
            {
                return;
            }
            if (await _vm.PrintJobAsync())
            {
                // The task is discarded, so Print returns and the page stays usable, for example
                // for Cancel, while the job is followed.
                _ = FollowJob();
            }
            Refresh();
        }

        /// <summary>
        /// Reads the job's state each second until it ends; the page stays free meanwhile (Cancel).
        /// </summary>
        private async Task FollowJob()
        {
            do
            {
                // Each check waits one second first, so the first state read comes a second after
                // the job is sent; the loop ends when UpdatePrintJobStateAsync returns true.
                await Task.Delay(1000);
            }
            while (!await _vm.UpdatePrintJobStateAsync());
            Refresh();
        }

        /// <summary>
        /// Asks to install the printer's print queue (in the print alert window); true once it is installed.
        /// </summary>
        private async Task<bool> Install(IXVEVO.CoreVm.SmartAppDeviceDataContract device)
        {
            var prompt = new InstallViewController();
            var window = new PrintAlertWindowController();
            var answered = new TaskCompletionSource<bool>();
            // The completion source turns the prompt's dismissed event into an awaitable answer;
            // TrySetResult ignores any event after the first.
            prompt.InstallDismissedEvent += (sender, e) => answered.TrySetResult(prompt.WillInstall);
            window.ContentViewController = prompt;
            window.ShowWindow(this);
            var install = await answered.Task;
            if (!install)
            {
                // Declining also leaves the print page.
                _goBack();
                return false;
            }
            var response = await AppDelegate.Diagnostics.AutoInstallDriver(device, "Print");
            // The window closes after the install attempt, whatever its result.
            window.Close();
            // A null response counts as a failure too, through the null-conditional comparison.
            if (response?.Result != IXVEVO.Diagnostics.Abstractions.DriverInstallResult.Success)
            {
                return false;
            }
            var port = device.IsNetworkConnected ? $"ipp://{device.IpAddress}/ipp/print" : device.Discovery.Usb?.Address;
            device.Discovery.SystemDevices.Add(new SystemDeviceInfo { Name = response.PrintQueueName, PrinterPort = port });
            return true;
        }

        /// <summary>
        /// Opens the locked PDF with the password typed and goes on with it; a wrong one says so.
        /// </summary>
        private async void Unlock()
        {
            // The error flag is set from the unlock result; on success, the local copy is read
            // again and PrintAsync runs with it.
            _vm.ShowPasswordError = !_vm.PDFDocument.Unlock(_password.StringValue);
            if (!_vm.ShowPasswordError)
            {
                await _vm.PrintAsync(_vm.JobType, (HPFile)await HPFile.FromPathAsync(_vm.LocalPrintFilePath));
            }
            Refresh();
        }

        private async void AskRetry()
        {
            var alert = new AlertArguments(AlertStyle.Warning, _vm.PrintButtonName, _vm.PrintTimeoutMessage);
            alert.AddButton(AlertButtonStyle.Primary, "Retry", 1);
            alert.AddButton(AlertButtonStyle.Secondary, "Cancel", 0);
            var answer = await DisplayAlert(alert);
            // Retry carries the value 1, so Cancel or a null answer leaves RetryConnectingPrinter
            // false; the timeout flag is then cleared either way.
            _vm.RetryConnectingPrinter = answer?.Value == 1;
            _vm.ShowPrintTimeOut = false;
        }

        private async void Tell(string title, string text, Action dismissed)
        {
            var alert = new AlertArguments(AlertStyle.Warning, title ?? string.Empty, text ?? string.Empty);
            alert.AddButton(AlertButtonStyle.Primary, "OK", 1);
            await DisplayAlert(alert);
            // The callback runs once the alert closes, so the view model can clear the flag that
            // raised it.
            dismissed();
        }
    }
}
