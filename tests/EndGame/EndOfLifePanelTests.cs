using Io.Location;
using Io.Location.Arenas;
using Io.UI;
using Io.UI.EndGame;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EndGame
{
    public class EndOfLifePanelTests : EndGameTest
    {
        [Fact]
        public void DeathShowsRewardKillerAndPriceAndBuyRespawns()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            Io.Ads.AdsManager.Instance.CacheVideoAd();
            bool respawned = false;

            ShowEnd(Life(7, 40, 100, "Bob", ("Ann", 2), ("Bob", 1)), () => respawned = true);

            Assert.True(Panel.gameObject.activeSelf);
            Assert.Equal("140", TextOf(Panel, "starsCount"));
            Assert.Equal("10", TextOf(Panel, "trophyCount"));
            Assert.Equal("40", TextOf(Panel, "battleStarsCount"));
            object video = Get<object>(Panel, "videoButton");
            Assert.True(Get<GameObject>(video, "button").activeSelf);
            Assert.StartsWith("132<", TextOf(video, "text"));
            Assert.False(ActiveOf(Get<object>(Panel, "shareButton"), "button"));
            Assert.Equal("Killed by Bob. They killed you 1 times, you killed them 1 times", TextOf(Panel, "killerText"));
            Assert.Equal(75, save.endGameSave.lastRespwanTime);
            Assert.StartsWith("01:1", TextOf(Panel, "timerText"));
            int cost = int.Parse(TextOf(Panel, "restartCost"));
            Assert.InRange(cost, 48, 50);

            Panel.OnPlayButton();
            Assert.False(respawned);
            Panel.OnBuyButton();

            Assert.True(respawned);
            Assert.Equal(140 - cost, save.Stars);
            Assert.False(Panel.gameObject.activeSelf);
            AssertNoException();
        }

        [Fact]
        public void BuyWithoutEnoughCoinsKeepsTheWait()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            bool respawned = false;
            ShowEnd(Life(7, 40, 100, "Bob"), () => respawned = true);
            save.Stars = 10;

            Panel.OnBuyButton();

            Assert.False(respawned);
            Assert.Equal(10, save.Stars);
            Assert.Equal(75, save.endGameSave.lastRespwanTime);
        }

        [Fact]
        public void ShortLifeRespawnsFreeAtOnce()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            bool respawned = false;
            ShowEnd(Life(1, 2, 20, "Bob"), () => respawned = true);

            Assert.Equal("00:00", TextOf(Panel, "timerText"));
            Panel.OnPlayButton();

            Assert.True(respawned);
        }

        [Fact]
        public void HomeLoadsTheMenu()
        {
            OpenArena<KillTheKingArena>("KillTheKingArena", ArenasSettings.Current.killTheKing[0], ui => ScenePanel<KingEndGame>(ui, KingParts));
            ShowEnd(Io.Location.EndGameInfo.KingEndGameStatistic.CreateFromBase(Life(2, 5, 30, "Bob", ("Ann", 1)), false, false), () => { });

            Panel.OnMainMenu();
            Assert.True(loading.mainObject.activeSelf);
            Assert.Equal(1, ActiveSceneAfterLoad());
            AssertNoException();
        }

        [Fact]
        public void ArenasButtonSwapsThePanelForTheArenaMap()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            var map = Build<UILayout>("ArenaSelect", layout =>
            {
                layout.gameObject.AddComponent<RectTransform>();
                Set(layout, "currentLayout", UILayout.Layout.ArenaSelect);
                Set(layout, "additionalActiveGO", new GameObject[0]);
            }, canvas.transform);
            var arenaSelect = map.gameObject.AddComponent<Io.UI.Main.ArenaSelect>();
            var scroll = Ui<ScrollRect>("Scroll", map.transform);
            var content = Ui<HorizontalLayoutGroup>("Content", Node("Viewport", scroll.transform).transform);
            Node("Arena0", content.transform);
            Set(arenaSelect, "scrollRect", scroll);
            Set(arenaSelect, "content", content.transform);
            Set(arenaSelect, "trophyCount", Ui<Text>("Trophy", map.transform));
            var endLayout = Panel.gameObject.AddComponent<UILayout>();
            Set(endLayout, "currentLayout", UILayout.Layout.EndGame);
            Set(endLayout, "isActive", true);
            Set(endLayout, "additionalActiveGO", new GameObject[0]);
            ShowEnd(Life(7, 40, 100, "Bob", ("Ann", 3)), () => { });

            Panel.OnShowArenasButton();

            Assert.True(map.gameObject.activeSelf);
            Assert.False(Panel.gameObject.activeSelf);
            Assert.Equal("10", TextOf(arenaSelect, "trophyCount"));
        }

        [Fact]
        public void NoTimerPurchaseUnpaidChangesNothingPaidClearsTheWait()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            bool respawned = false;
            ShowEnd(Life(7, 40, 100, "Bob"), () => respawned = true);
            Assert.Equal("$0.99", Get<GameObject>(Panel, "buyButton").transform.Find("Price").GetComponent<Text>().text);

            Panel.OnBuyNoTimer();
            Panel.OnPlayButton();
            Assert.False(save.noTimer);
            Assert.False(respawned);

            UnityPurchasing.answerPaid = true;
            Panel.OnBuyNoTimer();
            Assert.True(save.noTimer);
            Assert.False(ActiveOf(Panel, "timerText"));
            Assert.Equal("00:00", TextOf(Panel, "timerText"));
            Panel.OnPlayButton();

            Assert.True(respawned);
            Assert.True(BaseEndGame.IsCanStart(() => { }, 0));
            AssertNoException();
        }

        internal static void KingParts(KingEndGame panel)
        {
            Set(panel, "killedCounter", Ui<Text>("Killed", panel.transform));
            Set(panel, "revardStars", Ui<Text>("RewardStars", panel.transform));
            Set(panel, "revardTrophy", Ui<Text>("RewardTrophy", panel.transform));
        }
    }
}
