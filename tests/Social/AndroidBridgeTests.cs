using System;
using System.Linq;
using Io.Assets.Scripts.Helpers;
using Io.SocialExtentions;
using Io.SocialExtentions.LocalNotifications.Recivers;
using Io.UI.DebugPanel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Social
{
    public class AndroidBridgeTests : GameTest
    {
        private const string Plugin = "io.socialextentions.localnotifications.NotificationPlugin";

        [Fact]
        public void TheDebugPanelSchedulesATestNotificationThroughTheAndroidPlugin()
        {
            var debug = Build<DebugMain>("Debug", d =>
            {
                d.fakeInAppText = Ui<Text>("FakeInApp");
                d.adsDrop = Ui<Dropdown>("Ads");
            });

            debug.SendNotification();
            debug.SendNotification();

            var calls = AndroidJavaObject.RecordedCalls.Where(c => c.className == Plugin).ToList();
            Assert.Equal(new[] { "createChannel", "schedule", "schedule" }, calls.Select(c => c.method));
            Assert.Equal(new object[] { "default", "TestTitle", "TestSubTitle" }, calls[1].args.Skip(1).Take(3));
            Assert.Equal(new object[] { 5000L, false }, calls[1].args.Skip(5));
            Assert.False(GameSettings.Loaded.pushSettings.usePush);
        }

        [Fact]
        public void TheLatestRecentRivalMessageIsKeptUntilNotificationsAreCleared()
        {
            EnemieMessagesController.SaveNewEnemieMessages(new EnemieMessages
            {
                time = new[] { DateTime.Now.AddMinutes(-20).Ticks, DateTime.Now.AddMinutes(-3).Ticks, DateTime.Now.AddMinutes(-4).Ticks, DateTime.Now.AddMinutes(2).Ticks },
                enemie = new[] { "Old", "Recent", "Older", "Future" }
            });
            Assert.Equal("Recent", EnemieMessagesController.GetCurrentMessages());

            LocalNotification.RemoveAllPendingNotifications();

            Assert.Null(EnemieMessagesController.GetCurrentMessages());
            Assert.Equal("cancelAll", AndroidJavaObject.RecordedCalls.Last().method);
            PlayerPrefs.SetString("EnemieMessages", "{not json");
            Assert.Null(EnemieMessagesController.GetCurrentMessages());
        }
    }
}
