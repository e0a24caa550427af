/*
 * Extends navigation with control of the shell title bar. This covers the title and button
 * visibility, attention marks, enabling and hiding navigation, back-event handlers and overrides,
 * user info refresh, and device display. Because it inherits INavigationService, one object serves
 * as both title bar and navigator.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public delegate void ShellBackEventHandler(PageId pageType);

    public delegate void ShellBackEventOverrideHandler(BackEventOverrideArgs args);

    public interface IShellTitleBar : INavigationService
    {
        void SetTitleBarElements(string title, string splitViewKeyName, bool showHpcLogin = false, bool showReferenceLink = false,
            EventHandler ActivityCenterIconHandler = null, 
            bool showPlus = false, bool showCancel = false, bool showTitleCentered = false);
        /// <summary>
        /// Differs from the overload above by taking a PageId instead of a string key, and only
        /// this overload has a showCloudQueueSettings option.
        /// </summary>
        void SetTitleBarElements(string title, PageId pageId, bool showHpcLogin = false, bool showReferenceLink = false,
            EventHandler ActivityCenterIconHandler = null,
             bool showPlus = false, bool showCancel = false, bool showTitleCentered = false, bool showCloudQueueSettings = false);

        void SetMainPageFlag(bool showInstallPage);
        void SetIconDropdownList(List<BellIconDropdownListItem> dropdownList);

        void SetAttentionNeeded(uint fElements, bool bState);
        void DisableNavigation(bool disable);
        void HideNavigation(bool hide = true);
        void ShowShellTitleBar(bool show);
        void HideSwBackButton(bool hide = true);

        void AddBackEventhandler(ShellBackEventHandler handler);
        void RemoveBackEventhandler(ShellBackEventHandler handler);
        /// <summary>
        /// Back handlers receive a PageId and override handlers receive BackEventOverrideArgs; each
        /// Add method has a matching Remove.
        /// </summary>
        void AddBackEventOverride(ShellBackEventOverrideHandler handler);
        void RemoveBackEventOverride(ShellBackEventOverrideHandler handler);

        Task UpdateHpcUserInfo();

        void ShowDevicePickerEntryPoint(bool show);

        string DeviceModelTitle { get; set; }
        string CancelButtonTitle { get; set; } 
        bool ShowInstallPage { get; set; }
        /// <summary>
        /// Takes object, so no device view model type is enforced at compile time.
        /// </summary>
        void SetDeviceVm (object deviceVm);

        void SetCancelEventhandlerAction(Action handler);
        void HideForAnimation(bool hide);
    }
}
