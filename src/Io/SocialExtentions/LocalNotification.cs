/*
 * Keeps one static notification implementation, created as the Android one on first use and
 * registered once. Sending and cancelling create it on demand, and cancelling also clears the
 * stored rival messages before removing pending notifications.
 */
using Io.Ads;
using Io.Assets.Scripts.Helpers;
using Io.SocialExtentions.LocalNotifications;
using UnityEngine;

namespace Io.SocialExtentions
{
    public class LocalNotification
    {
        private static ILocalNotificationPlugin currentImplementationl;

        public LocalNotification()
        {

        }

        public static void RegisterToLocalNotifications()
        {
            // The null check makes registration happen only once per process, however often it is
            // called.
            if (currentImplementationl == null)
            {
                currentImplementationl = new AndroidLocalNotification();
                currentImplementationl.RegisterToLocalNotifications();
            }
        }

        public static void SendLocalNotification(string title, string subTitle, string body, int delayInSeconds, bool repeat)
        {
            if (currentImplementationl == null)
            {
                RegisterToLocalNotifications();
            }

           currentImplementationl.SendLocalNotification(title,subTitle,body,delayInSeconds,repeat);
        }

        public static void RemoveAllPendingNotifications()
        {
            if (currentImplementationl == null)
            {
                RegisterToLocalNotifications();
            }
            // Clears the stored rival messages as well, so GetCurrentMessages returns null
            // afterwards until new ones are saved.
            LocalNotifications.Recivers.EnemieMessagesController.CleanEnemieMessages();
            currentImplementationl.RemoveAllPendingNotifications();
        }
    }
}
