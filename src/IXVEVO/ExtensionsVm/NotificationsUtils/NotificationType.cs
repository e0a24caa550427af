/*
 * Defines two notification kinds: Account = 0 and Supply = 1.
 */
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.DevSettings;

namespace IXVEVO.ExtensionsVm.NotificationsUtils
{
    public enum NotificationType
    {
        Account,
        Supply
    }
}
