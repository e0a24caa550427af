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

namespace FilePicker
{
    /// <summary>
    /// Files from a cloud source: the user signs in to it, opens its folders (albums), lists their files
    /// (photos), downloads one and prints what was downloaded on the print page. A refusal of the service
    /// is told in an alert, as is the lack of an internet connection.
    /// </summary>
    public class FilePickerViewController : BaseViewController
    {
        private const int PageSize = 20;

        private readonly SocialMediaVm _vm;
        private readonly NSPopUpButton _sources = new NSPopUpButton { Identifier = "Sources" };
        private readonly NSTableView _folders = new NSTableView { Identifier = "Folders" };
        private readonly NSTableView _items = new NSTableView { Identifier = "Items" };
        private readonly NSTextField _state = NSTextField.CreateLabel(string.Empty);
        private readonly List<string> _downloaded = new List<string>();

        public FilePickerViewController(SocialMediaVm vm)
        {
            _vm = vm;
            Name = "Files";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _state.Identifier = "State";
            _folders.DataSource = new ListTableSource(() => _vm.FolderList.Select(f => f.Name).ToList());
            _items.DataSource = new ListTableSource(() => _vm.ItemList.Select(i => i.Name).ToList());
            _sources.AddItems(_vm.SocialMediaList.Select(s => s.Title).ToArray());
            _sources.SelectItem(0);
            _vm.SetSelectedSource(_vm.SocialMediaList[0]);
            _sources.Activated += (s, e) => _vm.SetSelectedSource(_vm.SocialMediaList[(int)_sources.IndexOfSelectedItem]);
            _vm.PropertyChanged += Vm_PropertyChanged;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_sources);
            View.AddSubview(NSButton.CreateButton("Sign in", () => Run(SignIn)));
            View.AddSubview(_folders);
            View.AddSubview(NSButton.CreateButton("Open", () => Run(() => _vm.GetItemsAsync(PageSize, _vm.FolderList.ElementAtOrDefault((int)_folders.SelectedRow)))));
            View.AddSubview(_items);
            View.AddSubview(NSButton.CreateButton("More", () => Run(() => _vm.GetMoreItemsAsync(false))));
            View.AddSubview(NSButton.CreateButton("Download", () => Run(Download)));
            View.AddSubview(NSButton.CreateButton("Print", Print));
            View.AddSubview(NSButton.CreateButton("Sign out", () => Run(SignOut)));
            View.AddSubview(NSButton.CreateButton("Cancel", () => _vm.CancelCommand.Execute(null)));
            View.AddSubview(_state);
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
        /// Keeps the downloaded files among the recent ones (the view model goes back), then opens the
        /// print page with the first, as the scan results' Print does.
        /// </summary>
        private void Print()
        {
            _vm.HandlePrint(_downloaded);
            if (_downloaded.Count > 0)
            {
                RaiseNavigationCommandEvent(PageId.FilePicker, _downloaded[0]);
            }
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
            if (e.PropertyName == nameof(SocialMediaVm.DisplayNoInternet) && _vm.DisplayNoInternet)
            {
                var alert = new AlertArguments(AlertStyle.Warning, _vm.GetSelectedSource().Title, "There is no internet connection.");
                alert.AddButton(AlertButtonStyle.Primary, "OK", 1, callback: r => _vm.HandleNoInternetAcknowledged());
                BeginInvokeOnMainThread(() => DisplayAlert(alert));
            }
        }
    }
}
