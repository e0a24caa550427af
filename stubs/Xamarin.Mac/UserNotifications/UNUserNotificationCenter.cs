// Stand-in for macOS UserNotifications: the notification centre of the program, with its delegate; no
// notification is delivered here.
using Foundation;

namespace UserNotifications
{
    public class UNUserNotificationCenter : NSObject
    {
        public static UNUserNotificationCenter Current { get; } = new UNUserNotificationCenter();

        public UNUserNotificationCenterDelegate Delegate { get; set; }
    }
}
