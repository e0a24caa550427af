/*
 * Handles user notification callbacks: a notification arriving while the app is in front is
 * written to the console and still displayed as an alert, and a user's response to one opens a
 * fixed informational dialog.
 */
using System;
using AppKit;
using Foundation;
using Gotham_Mac.CustomControls;
using IXVEVO.Jarvis.Logger;
using UserNotifications;

namespace Gotham_Mac
{
    public class UserNotificationCenterDelegate : UNUserNotificationCenterDelegate
    {
        ILogHelper _log;
        public UserNotificationCenterDelegate(ILogHelper log)
        {
            _log = log;
        }

       public override void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionHandler)
        {
            NSWhiteAlert alert = new NSWhiteAlert()
            {
                AlertStyle = NSAlertStyle.Informational,
                MessageText = "Received Notification",
                InformativeText = "This is a test dialog requesting notification!"
            };
            // RunModal blocks this callback until the user dismisses the dialog.
            alert.RunModal();
        }

        public override void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification, Action<UNNotificationPresentationOptions> completionHandler)
        {
            Console.WriteLine("Active Notification: {0}", notification);

            // Tell system to display the notification anyway or use
            // `None` to say we have handled the display locally.
            completionHandler(UNNotificationPresentationOptions.Alert);
        }
    }
}
