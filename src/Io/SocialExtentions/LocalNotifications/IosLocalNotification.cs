/*
 * Satisfies the notification interface with empty methods, so registering, sending and removing
 * notifications through it have no effect.
 */
namespace Io.SocialExtentions.LocalNotifications
{
    public class IosLocalNotification : ILocalNotificationPlugin
    {
        public void RegisterToLocalNotifications()
        {

        }

        public void SendLocalNotification(string title, string subTitle, string body, int delayInSeconds, bool repeat)
        {

        }

        public void RemoveAllPendingNotifications()
        {
        }
    }
}
