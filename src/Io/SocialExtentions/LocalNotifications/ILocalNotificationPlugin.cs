/*
 * Contract for local notifications that registers, sends one after a delay in seconds with
 * optional repeat, and clears all pending ones.
 */
namespace Io.SocialExtentions.LocalNotifications
{
    public interface ILocalNotificationPlugin
    {
        void RegisterToLocalNotifications();
        void SendLocalNotification(string title, string subTitle, string body, int delayInSeconds, bool repeat);
        void RemoveAllPendingNotifications();
    }
}
