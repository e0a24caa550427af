/*
 * Drives a printer scan from one page over a scan view model and its settings view model. Each
 * settings popup writes its pick straight into the settings view model. Every settings change then
 * rebuilds all popups through UpdateSettings and Fill. Status changes from the scan view model
 * refresh the labels and buttons through UpdateStatus, and may raise an alert through Tell.
 * ViewWillDisappear unsubscribes both handlers and then closes the session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Chimera.Discovery.DataModel;
using Chimera.Scan;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.ScanCapture;

namespace Scan
{
    /// <summary>
    /// Scanning from the printer: the scanner's source, page size, resolution, colours and content as it
    /// offers them, a preview, the scan itself and its cancel. The scan's status shows as it goes; an
    /// error and an empty feeder are told in an alert. Leaving the page ends the scanner's session.
    /// </summary>
    public class ScanViewController : BaseViewController
    {
        /// <summary>
        /// Their order must match the numeric values of ColorMode and PageContent: the popup index
        /// is cast straight to the enum, and the enum straight back to an index.
        /// </summary>
        private static readonly string[] Colours = { "Color", "Black and white" };
        private static readonly string[] Contents = { "Document", "Photo" };

        private readonly MacScanViewModel _vm;
        private readonly NSTextField _status = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _statusBody = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _page = NSTextField.CreateLabel(string.Empty);
        private readonly NSPopUpButton _source = new NSPopUpButton { Identifier = "Source" };
        private readonly NSPopUpButton _pageSize = new NSPopUpButton { Identifier = "PageSize" };
        private readonly NSPopUpButton _resolution = new NSPopUpButton { Identifier = "Resolution" };
        private readonly NSPopUpButton _colours = new NSPopUpButton { Identifier = "Colors" };
        private readonly NSPopUpButton _content = new NSPopUpButton { Identifier = "Content" };
        private readonly NSButton _twoSided;
        private readonly NSButton _preview;
        private readonly NSButton _scan;
        private readonly NSButton _cancel;
        private readonly NSImageView _previewImage = new NSImageView { Identifier = "PreviewImage" };
        /// <summary>
        /// Holds the sources the scanner offers, in popup order, so position i of the source popup
        /// stands for _sources[i]. It is replaced on every settings refresh, before the source
        /// popup is refilled.
        /// </summary>
        private List<InputPaperSource> _sources = new List<InputPaperSource>();

        public ScanViewController(MacScanViewModel vm)
        {
            _vm = vm;
            Name = "Scan";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _status.Identifier = "Status";
            _statusBody.Identifier = "StatusText";
            _page.Identifier = "Page";
            // The checkbox has no action of its own; its state is only read when Scan runs.
            _twoSided = NSButton.CreateCheckbox("Two-sided", () => { });
            _preview = NSButton.CreateButton("Preview", async () => await _vm.StartPreviewScan());
            _scan = NSButton.CreateButton("Scan", Scan);
            _cancel = NSButton.CreateButton("Cancel", async () => await _vm.CancelScan());
            // Translates the popup position through _sources. For example, with only a flatbed
            // offered, position 0 means Flatbed, not the feeder.
            _source.Activated += (s, e) => _vm.SettingsViewModel.UserSourceSelection = (int)_sources[(int)_source.IndexOfSelectedItem];
            // Page size stores the popup index itself. Resolution stores the value at that index
            // in ResolutionCollection, the same list UpdateSettings fills the popup from.
            _pageSize.Activated += (s, e) => _vm.SettingsViewModel.UserPageSizeSelectionMacUsb = (int)_pageSize.IndexOfSelectedItem;
            _resolution.Activated += (s, e) => _vm.SettingsViewModel.Settings.Resolution = _vm.SettingsViewModel.ResolutionCollection[(int)_resolution.IndexOfSelectedItem];
            _colours.Activated += (s, e) => _vm.SettingsViewModel.Settings.ScanColorMode = (ColorMode)(int)_colours.IndexOfSelectedItem;
            _content.Activated += (s, e) => _vm.SettingsViewModel.Settings.Content = (PageContent)(int)_content.IndexOfSelectedItem;
            _vm.PropertyChanged += Vm_PropertyChanged;
            _vm.SettingsViewModel.PropertyChanged += Settings_PropertyChanged;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            foreach (var view in new NSView[] { _status, _statusBody, _page, _source, _pageSize, _resolution, _colours, _content, _twoSided, _preview, _scan, _cancel, _previewImage })
            {
                View.AddSubview(view);
            }
            // Fills every control once from the current state, since no change event may come
            // before the page shows.
            UpdateSettings();
            UpdateStatus();
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            _vm.PropertyChanged -= Vm_PropertyChanged;
            _vm.SettingsViewModel.PropertyChanged -= Settings_PropertyChanged;
            // Runs after unsubscribing, so no change raised while the session closes reaches these
            // controls.
            _vm.CloseSession();
        }

        private async void Scan()
        {
            // IsFlatBed is set from the current paper source just before the scan starts, so it
            // reflects the last source chosen.
            _vm.IsFlatBed = _vm.SettingsViewModel.Settings.PaperSource == InputPaperSource.Flatbed;
            // The checkbox state is passed as it stands; hiding the box in UpdateSettings does not
            // change its state.
            await _vm.StartScan(_twoSided.State == NSCellStateValue.On);
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to true raises an alert. The error alert's OK acknowledges the status
            // on the view model, while the empty-feeder alert's OK clears the warning flag itself.
            if (e.PropertyName == nameof(MacScanViewModel.ScanErrorEncountered) && _vm.ScanErrorEncountered)
            {
                Tell(_vm.ScanStatusTitleString, _vm.ScanStatusBodyString, async () => await _vm.AcknowledgeStatus());
            }
            else if (e.PropertyName == nameof(MacScanViewModel.AdfEmptyWarning) && _vm.AdfEmptyWarning)
            {
                Tell(_vm.ScanStatusTitleString, _vm.ScanStatusBodyString, () => _vm.AdfEmptyWarning = false);
            }
            // Status is refreshed for every property change, whether or not an alert was raised.
            UpdateStatus();
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any settings property rebuilds every popup, because a new source can change the
            // other lists and the two-sided box.
            UpdateSettings();
        }

        /// <summary>
        /// Tells the user in an alert once the work going on is done; OK runs the action.
        /// </summary>
        private void Tell(string title, string text, Action ok)
        {
            // Built before posting, so the alert's title and text are those current at the time of
            // the change.
            var alert = new AlertArguments(AlertStyle.Warning, title, text);
            alert.AddButton(AlertButtonStyle.Primary, "OK", 1, callback: r => ok());
            BeginInvokeOnMainThread(() => DisplayAlert(alert));
        }

        private void UpdateStatus()
        {
            // Null strings become empty strings, so the labels never receive null.
            _status.StringValue = _vm.ScanStatusTitleString ?? string.Empty;
            _statusBody.StringValue = _vm.ScanStatusBodyString ?? string.Empty;
            _page.StringValue = _vm.ScanPageString ?? string.Empty;
            // Preview and Scan are off while scanning, and Cancel is on only then.
            _preview.Enabled = _scan.Enabled = !_vm.Scanning;
            _cancel.Enabled = _vm.Scanning;
            // The preview is reloaded from its file path on every status refresh; when there is no
            // preview, the image is cleared.
            _previewImage.Image = _vm.PreviewScan == null ? null : new NSImage(_vm.PreviewScan.Path);
        }

        /// <summary>
        /// The choices as the scanner offers them for the source selected.
        /// </summary>
        private void UpdateSettings()
        {
            var settings = _vm.SettingsViewModel;
            var caps = settings.ScannerCapabilities;
            // The feeder comes before the flatbed when both exist. For example, a scanner with
            // both gives [AutoDocumentFeeder, Flatbed], and one with only a flatbed gives
            // [Flatbed].
            _sources = new[] { InputPaperSource.AutoDocumentFeeder, InputPaperSource.Flatbed }.Where(s => s == InputPaperSource.Flatbed ? caps.hasFlatbed : caps.hasAdf).ToList();
            // IndexOf gives -1 when the current source is not offered, and Fill then makes no
            // selection of its own.
            Fill(_source, _sources.Select(s => s == InputPaperSource.Flatbed ? "Flatbed" : "Document feeder"), _sources.IndexOf(settings.Settings.PaperSource));
            // A null page size list fills an empty popup.
            Fill(_pageSize, settings.MacUsbPageSizeCollection ?? new List<string>(), settings.UserPageSizeSelectionMacUsb);
            Fill(_resolution, settings.ResolutionCollection.Select(r => r + " dpi"), settings.ResolutionCollection.IndexOf(settings.Settings.Resolution));
            Fill(_colours, Colours, (int)settings.Settings.ScanColorMode);
            Fill(_content, Contents, (int)settings.Settings.Content);
            // The two-sided box shows only when duplex is supported and the feeder is the current
            // source.
            _twoSided.Hidden = !(settings.IsDuplexSupported && settings.Settings.PaperSource == InputPaperSource.AutoDocumentFeeder);
        }

        private static void Fill(NSPopUpButton popup, IEnumerable<string> titles, int selected)
        {
            // Clearing first keeps items from piling up across refreshes.
            popup.RemoveAllItems();
            popup.AddItems(titles.ToArray());
            // Out-of-range selections, such as -1 from IndexOf or an enum value past the end of
            // the list, are skipped rather than passed to SelectItem.
            if (selected >= 0 && selected < popup.ItemCount)
            {
                popup.SelectItem(selected);
            }
        }
    }
}
