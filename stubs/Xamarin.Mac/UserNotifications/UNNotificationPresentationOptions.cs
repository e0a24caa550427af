// Stand-in for macOS UserNotifications.
using System;

namespace UserNotifications
{
    [Flags]
    public enum UNNotificationPresentationOptions : ulong
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4
    }
}
