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
using HPCloudPhotos.PCL;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionsVm.SocialMedia;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Storage;

namespace FilePicker
{
    /// <summary>
    /// Files from a cloud source: the user signs in to it, opens its folders (albums), lists their files
    /// (photos), downloads one and prints what was downloaded on the print page. On My Mac takes the files
    /// from the open panel instead, and a recent file selected prints again. For a scan session the files
    /// go back to the scan instead of the print page. A refusal of the service is told in an alert, as is
    /// the lack of an internet connection.
    /// </summary>
    public class FilePickerViewController : BaseViewController
    {
        private const int PageSize = 20;

        private readonly SocialMediaVm _vm;
        private readonly SocialMediaContext _context;
        private readonly NSPopUpButton _sources = new NSPopUpButton { Identifier = "Sources" };
        private readonly NSTableView _folders = new NSTableView { Identifier = "Folders" };
        private readonly NSTableView _items = new NSTableView { Identifier = "Items" };
        private readonly NSTableView _recents = new NSTableView { Identifier = "Recents" };
        private readonly List<NSButton> _cloudOnly = new List<NSButton>();
        private readonly NSTextField _state = NSTextField.CreateLabel(string.Empty);
        private readonly List<string> _downloaded = new List<string>();

        public FilePickerViewController(SocialMediaVm vm, SocialMediaContext context)
        {
            _vm = vm;
            _context = context;
            Name = "Files";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _state.Identifier = "State";
            _folders.DataSource = new ListTableSource(() => _vm.FolderList.Select(f => f.Name).ToList());
            _items.DataSource = new ListTableSource(() => _vm.ItemList.Select(i => i.Name).ToList());
            _recents.DataSource = new ListTableSource(() => _vm.RecentList.Select(r => r.BaseUrl).ToList());
            _sources.AddItems(_vm.SocialMediaList.Select(s => s.Title).ToArray());
            _sources.SelectItem(0);
            _sources.Activated += (s, e) => SelectSource();
            _vm.PropertyChanged += Vm_PropertyChanged;
            _vm.GetRecents();
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_sources);
            View.AddSubview(CloudOnly("Sign in", SignIn));
            View.AddSubview(_folders);
            View.AddSubview(CloudOnly("Open", () => _vm.GetItemsAsync(PageSize, _vm.FolderList.ElementAtOrDefault((int)_folders.SelectedRow))));
            View.AddSubview(_items);
            View.AddSubview(CloudOnly("More", () => _vm.GetMoreItemsAsync(false)));
            View.AddSubview(CloudOnly("Download", Download));
            View.AddSubview(_recents);
            View.AddSubview(NSButton.CreateButton("Delete recents", () => _vm.DeleteRecentsCommand.Execute(null)));
            View.AddSubview(NSButton.CreateButton(_context == SocialMediaContext.Scan ? "Import" : "Print", Print));
            View.AddSubview(CloudOnly("Sign out", SignOut));
            View.AddSubview(NSButton.CreateButton("Cancel", Cancel));
            View.AddSubview(_state);
            SelectSource();
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            _vm.PropertyChanged -= Vm_PropertyChanged;
        }

        private async Task SignIn()
        {
            var source = _vm.GetSelectedSource();
            var conventions = CommonConventionsPerServer.Singleton;
            var clientId = source.Media == SocialMediaItem.Dropbox ? conventions.DROPBOX_CLIENT_ID : conventions.GOOGLE_CLIENT_ID;
            if (await _vm.Authenticate(source.Media, clientId, null, null))
            {
                await _vm.GetFoldersAsync(PageSize);
                await _vm.GetItemsAsync(PageSize);
            }
            _state.StringValue = _vm.SignedIn() ? "Signed in to " + source.Title : "Not signed in";
        }

        private async Task SignOut()
        {
            _vm.LogoutUser();
            _state.StringValue = "Signed out";
            await Task.CompletedTask;
        }

        private async Task Download()
        {
            var item = _vm.ItemList.ElementAtOrDefault((int)_items.SelectedRow);
            if (item != null)
            {
                _vm.HandleItemSelected(item);
                var path = await _vm.DownloadItemAsync();
                if (!string.IsNullOrEmpty(path))
                {
                    _downloaded.Add(path);
                    _state.StringValue = "Downloaded " + path;
                }
            }
        }

        /// <summary>
        /// The recent file selected, else On My Mac's files from the open panel, else the downloaded
        /// ones: kept among the recent ones (the view model goes back), then the print page opens with
        /// the first, as the scan results' Print does; a scan session takes them as its photos instead.
        /// </summary>
        private async void Print()
        {
            var recent = _vm.RecentList.ElementAtOrDefault((int)_recents.SelectedRow);
            var files = recent != null ? new List<string> { recent.BaseUrl }
                : _vm.GetSelectedSource().Media == SocialMediaItem.OnMyMac ? await PickOnMyMac()
                : _downloaded;
            if (_context == SocialMediaContext.Scan)
            {
                _vm.AddedSelectedPhotos(files);
            }
            _vm.HandlePrint(files);
            if (_context != SocialMediaContext.Scan && files.Count > 0)
            {
                RaiseNavigationCommandEvent(PageId.FilePicker, files[0]);
            }
        }

        /// <summary>
        /// The files the user chooses in the open panel, of the types the context allows.
        /// </summary>
        private async Task<List<string>> PickOnMyMac()
        {
            var types = _context == SocialMediaContext.Documents ? new List<string> { "pdf", "jpg", "jpeg", "png" } : new List<string> { "jpg", "jpeg", "png" };
            var files = await AppDelegate.FileSystem.CreateFilePicker(_vm.GetSelectedSource().Title).PickOpen(true, types, FilePickerLocation.Default);
            return files.Select(f => f.Path).ToList();
        }

        /// <summary>
        /// Goes back; a scan session learns that the picker was cancelled.
        /// </summary>
        private void Cancel()
        {
            _vm.SetCancelledFlag(_context == SocialMediaContext.Scan);
            _vm.CancelCommand.Execute(null);
        }

        /// <summary>
        /// The source chosen in the popup; the buttons that work on a cloud source act only on one.
        /// </summary>
        private void SelectSource()
        {
            _vm.SetSelectedSource(_vm.SocialMediaList[(int)_sources.IndexOfSelectedItem]);
            foreach (var button in _cloudOnly)
            {
                button.Enabled = _vm.GetSelectedSource().Media != SocialMediaItem.OnMyMac;
            }
        }

        private NSButton CloudOnly(string title, Func<Task> work)
        {
            var button = NSButton.CreateButton(title, () => Run(work));
            _cloudOnly.Add(button);
            return button;
        }

        /// <summary>
        /// Runs the work, telling the user where the service refuses it.
        /// </summary>
        private async void Run(Func<Task> work)
        {
            try
            {
                await work();
            }
            catch (Exception e)
            {
                var alert = new AlertArguments(AlertStyle.Error, _vm.GetSelectedSource().Title, "The service refused: " + e.Message);
                alert.AddButton(AlertButtonStyle.Primary, "OK", 1);
                await DisplayAlert(alert);
            }
            _folders.ReloadData();
            _items.ReloadData();
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SocialMediaVm.RecentList))
            {
                _recents.ReloadData();
            }
            else if (e.PropertyName == nameof(SocialMediaVm.DisplayNoInternet) && _vm.DisplayNoInternet)
            {
                var alert = new AlertArguments(AlertStyle.Warning, _vm.GetSelectedSource().Title, "There is no internet connection.");
                alert.AddButton(AlertButtonStyle.Primary, "OK", 1, callback: r => _vm.HandleNoInternetAcknowledged());
                BeginInvokeOnMainThread(() => DisplayAlert(alert));
            }
        }
    }
}
