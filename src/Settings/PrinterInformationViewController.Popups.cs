using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Gotham_Mac;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace Settings
{
    /// <summary>
    /// What the page's interface file gives it: the popups' identifiers and actions, the register
    /// link's segue, and the texts and waits bound to the controller's values; and its administrator
    /// sign-in.
    /// </summary>
    public partial class PrinterInformationViewController
    {
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            RegionPopup.Identifier = "RegionPopupId";
            LanguagePopup.Identifier = "LanguagePopupId";
            AutoOffPopup.Identifier = "AutoOffPopupId";
            foreach (var popup in new[] { RegionPopup, LanguagePopup, AutoOffPopup })
            {
                popup.Activated += (sender, e) => PopupItem_Selected(popup);
            }
            RegisterHyperLink.Activated += (sender, e) => PerformSegue("PiiOptinSegue", this);
        }

        public override void DidChangeValue(string forKey)
        {
            base.DidChangeValue(forKey);
            switch (forKey)
            {
                case "DetailsLoaded":
                    DetailsWait.Hidden = DetailsLoaded;
                    break;
                case "WaitingForPreferences":
                    PreferencesWait.Hidden = !WaitingForPreferences;
                    break;
                case "PrinterLanguageText":
                    LanguageLabel.StringValue = PrinterLanguageText;
                    break;
                case "CountryRegionText":
                    RegionLabel.StringValue = CountryRegionText;
                    break;
                case "AutoOffText":
                    AutoOffLabel.StringValue = AutoOffText;
                    break;
                case "RegisterPrinterText":
                    RegisterHyperLink.Title = RegisterPrinterText;
                    break;
            }
        }

        /// <summary>
        /// Shows in the information rows whether this computer has the printer installed, and the
        /// register link unless the build leaves registration out.
        /// </summary>
        private Task CheckAndUpdateInstallStatus()
        {
            var device = SelectedDevice?.Device?.DeviceModel;
            var installed = _vm?.ItemCollection.FirstOrDefault(i => i.Id == nameof(device.IsAssociated));
            if (device != null && installed != null)
            {
                installed.InfoValue = _vm.GetString(device.IsAssociated ? "PrinterInfo_Installed" : "PrinterInfo_NotInstalled");
                InfoTable.ReloadData();
            }
            RegisterHyperLink.Hidden = _vm?.HideRegisterPrint ?? false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// When the printer asks for its administrator password, the sign-in shows as a sheet and
        /// hands on what was typed, or the cancel.
        /// </summary>
        private void DeviceAuth_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var authentication = (DeviceAuthenticationVm)sender;
            if (e.PropertyName != nameof(DeviceAuthenticationVm.ShowLogin) || !authentication.ShowLogin)
            {
                return;
            }
            var login = new LoginViewController
            {
                Host = authentication.Host,
                Icon = GetResizedImage(SelectedDevice.DeviceImageSmall, 50, 50),
                User = authentication.User
            };
            login.LoginEvent += (s, answer) =>
            {
                DismissViewController(login);
                if (answer.Value)
                {
                    authentication.Login(login.UserEntryText.StringValue, login.PasswordEntryText.StringValue);
                }
                else
                {
                    authentication.Cancel();
                }
            };
            PresentViewControllerAsSheet(login);
        }

        /// <summary>
        /// The image drawn at the size; null for none.
        /// </summary>
        private static NSImage GetResizedImage(NSImage image, int width, int height)
        {
            if (image == null)
            {
                return null;
            }
            var resized = new NSImage(new CGSize(width, height));
            resized.LockFocus();
            image.Draw(new CGRect(0, 0, width, height));
            resized.UnlockFocus();
            return resized;
        }
    }
}
