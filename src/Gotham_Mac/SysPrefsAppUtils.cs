/*
 * Opens the macOS System Preferences app, optionally at a chosen pane, and reports whether the
 * requested pane was shown. General and None open the x-apple.systempreferences URL, and the other
 * listed panes open a .prefPane bundle by its absolute path through NSWorkspace. When the open
 * call reports failure, the general preferences URL is opened instead and false is returned.
 */
using Foundation;
using AppKit;

namespace Gotham_Mac
{
    public static class SysPrefsAppUtils
    {
        /// <summary>
        /// Absolute bundle paths passed to NSWorkspace.OpenFile; the camera entry holds the same
        /// path as the security entry.
        /// </summary>
        private static string bluetooth = "/System/Library/PreferencePanes/Bluetooth.prefPane";
        private static string datetime = "/System/Library/PreferencePanes/DateAndTime.prefPane";
        private static string localization = "/System/Library/PreferencePanes/Localization.prefPane";
        private static string network = "/System/Library/PreferencePanes/Network.prefPane";
        private static string printscan = "/System/Library/PreferencePanes/PrintAndScan.prefPane";
        private static string printfax = "/System/Library/PreferencePanes/PrintAndFax.prefPane";
        private static string sound = "/System/Library/PreferencePanes/Sound.prefPane";
        private static string security = "/System/Library/PreferencePanes/Security.prefPane";
        private static string sharing = "/System/Library/PreferencePanes/SharingPref.prefPane";
        private static string camera = "/System/Library/PreferencePanes/Security.prefPane";

        /// <summary>
        /// Same as asking for the None pane, which opens preferences without choosing a pane.
        /// </summary>
        public static bool LaunchMacOSSystemPreferences()
        {
            return LaunchMacOSSystemPreferencesWithPane(SysPrefsPanes.None);
        }
        public static bool LaunchMacOSSystemPreferencesWithPane(SysPrefsPanes PaneToDisplay)
        {
            // result records whether the requested pane was recognized, and actionSucceeded
            // whether the NSWorkspace call reported success; both must hold for the method to
            // return true.
            var result = true;
            bool actionSucceeded = false;

            switch (PaneToDisplay)
            {
                case SysPrefsPanes.General:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenUrl(NSUrl.FromString("x-apple.systempreferences:com.apple.preference"));
                    }
                    break;
                case SysPrefsPanes.BlueTooth:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenFile(bluetooth);
                    }
                    break;
                case SysPrefsPanes.DateAndTime:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenFile(datetime);
                    }
                    break;
                case SysPrefsPanes.Localization:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenFile(localization);
                    }
                    break;
                case SysPrefsPanes.Network:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenFile(network);
                    }
                    break;
                case SysPrefsPanes.PrintAndScan:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenFile(printscan);
                    }
                    break;
                case SysPrefsPanes.Sound:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenFile(sound);
                    }
                    break;
                case SysPrefsPanes.Security:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenFile(security);
                    }
                    break;
                case SysPrefsPanes.SharingPref:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenFile(sharing);
                    }
                    break;
                case SysPrefsPanes.Camera:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenFile(camera);
                    }
                    break;
                case SysPrefsPanes.None:
                    {
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenUrl(NSUrl.FromString("x-apple.systempreferences:com.apple.preference"));
                    }
                    break;
                // Reached only for values outside the enum, such as (SysPrefsPanes)42; preferences
                // still open, but the method returns false.
                default:
                    {
                        result = false;
                        actionSucceeded = NSWorkspace.SharedWorkspace.OpenUrl(NSUrl.FromString("x-apple.systempreferences:com.apple.preference"));
                    }
                    break;
            }

            // If, for example, the Bluetooth pane path is missing, OpenFile fails, the general URL
            // is opened and false is returned. The fallback's own result is not checked, and for
            // General or None it tries the same URL again.
            if (actionSucceeded == false)
            {
                result = false;
                NSWorkspace.SharedWorkspace.OpenUrl(NSUrl.FromString("x-apple.systempreferences:com.apple.preference"));
            }

            return result;
        }

        /// <summary>
        /// None is the first member, so default(SysPrefsPanes) selects it.
        /// </summary>
        public enum SysPrefsPanes
        {
            None,
            General,
            BlueTooth,
            DateAndTime,
            Localization,
            Network,
            PrintAndScan,
            Sound,
            Security,
            SharingPref,
            Camera
        }
    }
}
