using System.Linq;
using Io.Helpers.SaveSystem;
using Io.Location;
using Io.Player;
using Io.UI.EndGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Player
{
    public class LocalPlayerTests : PlayerTest
    {
        private static readonly Vector2[] Spawns = { new Vector2(-30, -30), new Vector2(30, -30), new Vector2(30, 30), new Vector2(-30, 30) };

        [Fact]
        public void DeathOpensTheEndScreenAndPlayRespawnsAtAFarSpawnPoint()
        {
            StartMatch(1);
            WaitProtection();
            BasePlayer bot = Bots[0];
            Local.AddStars(4);

            Touch(Local.HeadTransform.gameObject, WeaponOf(bot));
            Host.RunFor(0.3f);

            Assert.True(Local.isDead);
            Assert.True(BaseEndGame.IsNowShowing);
            Assert.Equal(1, Saver.GetCurrenetSave().enemies.GetKiller(bot.PlayerInfo.name).killPlayer);
            Assert.Equal("0", Get<Text>(scorePanel, "stars").text);
            var sprint = Get<Image>(shiftButton, "button");
            Assert.NotEqual(Color.white, sprint.color);
            Vector2 deathSpot = Local.Position;

            PressPlay();
            Assert.False(Local.isDead);
            Assert.True(Local.IsImmortal);
            Assert.Equal(Color.white, sprint.color);
            Assert.InRange(Spawns.Min(s => Vector2.Distance(s, Local.Position)), 0f, 3f);
            Assert.True(Vector2.Distance(deathSpot, Local.Position) >= 15);
            Assert.Equal(Local.Position, (Vector2)cameraController.transform.position);
        }

        [Fact]
        public void DeathByAPlayerThatIsNoBotOpensTheEndScreen()
        {
            StartMatch(0);
            WaitProtection();
            var rival = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Players/PlayerTail")).GetComponent<PlayerController>();
            rival.SetPlayerInfo(new BasePlayerInfo { name = "Rival", characterId = Local.PlayerInfo.characterId });
            Host.Frame();

            Local.DoKillBy(rival);
            Host.RunFor(0.3f);
            Assert.True(BaseEndGame.IsNowShowing);
        }

        [Fact]
        public void LifeStatisticCountsStarsBubblesKillsAndTime()
        {
            StartMatch(0);
            Local.AddStarsBubble(1, true);
            Local.AddStarsBubble(3, false);
            Local.AddStars(2);
            Local.KillBot("rival");
            Local.KillBot("rival");
            Host.RunFor(1f);
            float lived = Local.GetEndGameStatistic().liveTime;
            Host.PressKey(KeyCode.G);
            Host.Frame();

            var statistic = Local.GetEndGameStatistic();
            Assert.Equal("6", Get<Text>(scorePanel, "stars").text);
            Assert.Equal(6, statistic.stars);
            Assert.Equal(1, statistic.ballon1);
            Assert.Equal(1, statistic.ballon3);
            Assert.Equal(2, statistic.kills["rival"]);
            Assert.Equal(lived + 100.02f, statistic.liveTime, 2);
        }

        [Fact]
        public void CatchingUpALostConnectionCanCostTheUnprotectedPlayerHisLife()
        {
            var arena = StartMatch(1);
            WaitProtection();
            BasePlayer bot = Bots[0];

            Application.internetReachability = NetworkReachability.NotReachable;
            Host.Frame();
            Assert.False(arena.IsGameRun);
            Host.RunFor(21f);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

            Assert.True(Host.RunUntil(() => Local.isDead, 200));
            Assert.True(arena.IsGameRun);
            Host.RunFor(0.3f);
            Assert.Equal(1, Saver.GetCurrenetSave().enemies.GetKiller(bot.PlayerInfo.name).killPlayer);
        }
    }
}
