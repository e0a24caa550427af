// Stand-in for macOS UserNotifications: a delivered notification.
using Foundation;

namespace UserNotifications
{
    public class UNNotification : NSObject
    {
    }
}
