using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using DevicePicker;
using Foundation;
using Gotham_CustomControls;
using Gotham_Mac;
using HPResource.SwitchExtension;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;

namespace Gotham_Common
{
    /// <summary>
    /// The base of the program's pages. The program's objects and the selected printer are app-wide:
    /// the start fills them, and the main window keeps SelectedDevice on the printer chosen. A page
    /// asks the main window for another page through RaiseNavigationCommandEvent.
    /// </summary>
    public class BaseViewController : NSViewController
    {
        public static IDeviceManager _deviceManager;
        public static ILogHelper _logHelper;
        public static IConnectionHelper _connectionHelper;
        public static IDeveloperSettings _devSettings;
        public static IAppSettings _appSettings;
        public static IHPSystemUtilities _sysUtils;

        public static LAST_NSWIN_STATE LastNSWinState { get; set; }

        public static PickerDeviceModel SelectedDevice { get; set; }

        /// <summary>
        /// Raised for every page's RaiseNavigationCommandEvent; the main window follows it.
        /// </summary>
        public static event EventHandler<MacShellTitleBar.NavigationEventArgs> NavigationCommandEvent;

        public BaseViewController()
        {
        }

        public BaseViewController(IntPtr handle) : base(handle)
        {
        }

        public BaseViewController(NSCoder coder) : base(coder)
        {
        }

        public BaseViewController(string nibName, NSBundle bundle) : base(nibName, bundle)
        {
        }

        /// <summary>
        /// The page's title, shown in the toolbar.
        /// </summary>
        public string Name { get; set; }

        public List<ToolbarItem> ToolbarItems { get; set; } = new List<ToolbarItem>();

        public JarvisBandedDisplayType ViewType { get; set; }

        public void RaiseNavigationCommandEvent(PageId pageId, object parameter = null)
        {
            NavigationCommandEvent?.Invoke(this, new MacShellTitleBar.NavigationEventArgs(pageId, parameter));
        }

        /// <summary>
        /// Shows the alert over the window; gives the value of the button pressed after running that
        /// button's callback. Like the sheet it is, it shows once the caller's work at hand is done.
        /// </summary>
        public async Task<AlertResultCommandArgs> DisplayAlert(AlertArguments args)
        {
            await Task.Yield();
            var alert = new NSAlert
            {
                MessageText = args.Title ?? string.Empty,
                InformativeText = args.Text ?? string.Empty,
                Icon = args.Icon,
                AlertStyle = args.Style == AlertStyle.Error ? NSAlertStyle.Critical : args.Style == AlertStyle.Warning ? NSAlertStyle.Warning : NSAlertStyle.Informational
            };
            foreach (var button in args.Buttons)
            {
                alert.AddButton(button.Title);
            }
            var pressed = args.Buttons.ElementAtOrDefault((int)alert.RunModal() - NSAlert.FirstButtonReturn);
            if (pressed == null)
            {
                return null;
            }
            var result = new AlertResultCommandArgs(pressed.Value);
            pressed.Callback?.Invoke(result);
            return result;
        }
    }
}
