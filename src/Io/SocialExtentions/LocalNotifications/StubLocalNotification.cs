/*
 * Empty implementation of the notification interface whose register, send and remove calls all
 * return without doing anything.
 */
namespace Io.SocialExtentions.LocalNotifications
{
    public class StubLocalNotification : ILocalNotificationPlugin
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
