/*
 * Represents one device function as a tile view model. The constructor copies the title, icon,
 * command and display settings from an AppItem. UpdateFrom lets an existing instance take over
 * another instance's values in place. Both paths finish in UpdateProperties, which derives
 * GreyTitleIfOfflineDevice and TileOpacity from the AppItem and the device. Only AttentionFlag,
 * IsLocked, Enabled and Foreground raise change notifications through SetProperty; the other
 * properties change without notifying bindings.
 */
using System;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;


namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public class DeviceFunctionVm : BindableBase, IDeviceFunctionVm
    {
        #region MVVM Data bindable properties

        public Uri Icon { get; private set; }

        public string Title { get; private set; }

        public IExtensionCommand Command { get; set;  }

        public AppItem AppItem { get; private set;  }

        public PageId PageId { get; private set;  }

        public string SortId { get; private set; }
        public string TileGlyph { get; private set; }
        public bool IsAssociated { get; private set; }

        public int TileWidth { get; private set; }
        public int TileHeight { get; private set; }
        public string TileOpacity { get; private set; }
        public bool EnableSeparator { get; private set; }
        public string TileColor { get; private set; }
        public bool TileImage { get; set; }
        public string TextColor { get; private set; }
        public int ImageWidth { get; set;  }
        public int ImageHeight { get; set;  }
        
        public bool GreyTitleIfOfflineDevice { get; private set; }

        private bool _attentionFlag;
        public bool AttentionFlag
        {
            get { return _attentionFlag; }
            set { SetProperty(ref _attentionFlag, value); }
        }

        private bool _isLocked;
        public bool IsLocked
        {
            get { return _isLocked; }
            set { SetProperty(ref _isLocked, value); }
        }

        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set { SetProperty(ref _enabled, value); }
        }

        private string _foreground;
        public string Foreground
        {
            get { return _foreground; }
            set { SetProperty(ref _foreground, value); }
        }

        #endregion

        public DeviceFunctionVm(Uri icon, string title, IExtensionCommand command, AppItem appItem, PageId pageId, string sortId, DeviceDataContract device, bool overrideGrayTile)
        {
            Icon = icon;
            Title = title;
            Command = command;
            
            AppItem = appItem;

            PageId = pageId;
            Enabled = true;
            AttentionFlag = false;

            EnableSeparator = appItem.ShowSeparatorLine;
            TileColor = appItem.TileColorString;
            TileImage = appItem.TileImageValue;
            TextColor = appItem.TextColorString;
            TileGlyph = appItem.TileGlyphString;

            SortId = sortId;
            IsLocked = appItem.IsLocked;
            IsAssociated = device?.IsAssociated == true; // need to make sure if null -> false

            // UpdateProperties reads the AppItem property as well as its argument, so AppItem has
            // to be assigned before this call.
            UpdateProperties(appItem, device);
        }

        /// <summary>
        /// A null other returns with nothing changed. Title, TileColor, TileImage and TextColor are
        /// not copied and keep their current values. IsLocked comes from other.AppItem rather than
        /// from other.IsLocked.
        /// </summary>
        public void UpdateFrom(IDeviceFunctionVm other, DeviceDataContract device)
        {
            if (other == null) { return; }

            Command = other.Command;

            AppItem = other.AppItem;

            PageId = other.PageId;
            Enabled = other.Enabled;
            SortId = other.SortId;
            TileGlyph = other.TileGlyph;
            AttentionFlag = other.AttentionFlag;
            EnableSeparator = other.EnableSeparator;
            Foreground = other.Foreground;
            Icon = other.Icon;
            ImageHeight = other.ImageHeight;
            ImageWidth = other.ImageWidth;
            IsAssociated = other.IsAssociated;
            TileWidth = other.TileWidth;
            TileHeight = other.TileHeight;
            TileOpacity = other.TileOpacity;
            // AppItem has already been replaced above, so the UpdateProperties call below sees the
            // new item through both its argument and the property.
            IsLocked = other.AppItem.IsLocked;

            UpdateProperties(other.AppItem, device);
        }

        #region Private methods

        private void UpdateProperties(AppItem appItem, DeviceDataContract device)
        {
           
            GreyTitleIfOfflineDevice = AppItem.GreyTitleIfOfflineDevice;

            // The && terms bind before ||, so the tile dims when there is no device at all, or
            // when the item needs scan support and the device reports no capture app support. For
            // example, a null device with OverrideTileBehavior false gives "0.3", while the same
            // case with OverrideTileBehavior true falls through to "1.0".
            if (appItem.IsScanSupportRequired && device != null && !device.IsCaptureAppSupported || device == null)
            {
                if (AppItem.OverrideTileBehavior == false)
                {
                    TileOpacity = "0.3";
                    return;
                }
                
            }

            TileOpacity = "1.0";
        }

        #endregion
    }
}
