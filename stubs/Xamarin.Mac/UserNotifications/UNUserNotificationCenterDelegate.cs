// Stand-in for macOS UserNotifications: what hears of delivered notifications.
using System;
using Foundation;

namespace UserNotifications
{
    public class UNUserNotificationCenterDelegate : NSObject
    {
        /// <summary>
        /// The base methods here do nothing, unlike Xamarin's generated model class, whose base
        /// methods throw if called.
        /// </summary>
        public virtual void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionHandler)
        {
        }

        public virtual void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification, Action<UNNotificationPresentationOptions> completionHandler)
        {
        }
    }
}
