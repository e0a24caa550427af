// Stand-in for macOS UserNotifications: the user's answer to a notification.
using Foundation;

namespace UserNotifications
{
    public class UNNotificationResponse : NSObject
    {
    }
}
