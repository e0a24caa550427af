/*
 * Enumerates JWeb sources, with Undefined first so it is the zero default value.
 */
namespace IXVEVO.JWeb.Portable
{
    public enum JWebSource
    {
        Undefined,
        AccountDashboard,
        SmartSecurity,
        AccountNotifications,
        SupplyNotifications,
        AccountSettings,
        NotificationSettings,
        SecuritySettings,
        ManagePromotionsSettings,
        Shortcuts,
        POTGAwareness
    }
}
