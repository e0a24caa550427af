/*
 * Lists connection setup methods. Members are lowercase, so ToString yields lowercase text, and
 * unknown is zero, the default.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    public enum ConnectMethod
    {
        unknown,
        usb,
        ethernet,
        already_on_network,
        auto_wireless_connect,
        usb_setup_of_wireless,
        frontpanel_setup_of_wireless,
        press_wireless_button,
        wifi_direct,
        usb_plus_wifi, // where the usb connection is used to configure the wifi
        usb_to_wifi,
        beaconing_awc,
        /// <summary>
        /// Error outcomes are separate members, not flags, so a method and its failure cannot be
        /// combined in one value.
        /// </summary>
        beaconing_awc_error,
        no_frontPanel_usb,
        usb_setup_of_wireless_error,
        usb_to_wifi_error
    }
}
