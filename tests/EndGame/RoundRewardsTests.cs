using Game.Tests.Menus;
using GoogleMobileAds.Api;
using Io;
using Io.Location;
using Io.Location.Arenas;
using Io.UI.EndGame;
using Io.UI.Main;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EndGame
{
    public class RoundRewardsTests : EndGameTest
    {
        private static GameObject RewardButton(string name)
        {
            return Get<GameObject>(Get<object>(Panel, name + "Button"), "button");
        }

        private static LocationSettings ChosenSettings()
        {
            return (LocationSettings)GameManager.Instance.Find(GameManager.LevelArguments.SettingsNumber)?.Value;
        }

        [Fact]
        public void WatchedVideoPaysItsShareOnceAndEveryThirdRoundASharingPaysUpToTheCap()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[2]);

            // No video is loaded yet (as on a fresh start): no button, and one is fetched for the next round.
            Set(RewardBasedVideoAd.Instance, "loaded", false);
            ShowEnd(Life(9, 30, 40, "Bob"), () => { });
            Assert.False(RewardButton("video").activeSelf);

            ShowEnd(Life(9, 30, 40, "Bob"), () => { });
            Assert.True(RewardButton("video").activeSelf);
            Assert.StartsWith("168<quad", Get<Text>(Get<object>(Panel, "videoButton"), "text").text);
            int stars = save.Stars;
            Panel.OnVideoButton();
            Assert.Equal(stars + 60 + 108, save.Stars);
            Assert.False(RewardButton("video").activeSelf);
            Assert.True(save.endGameSave.isAdsActivated);

            ShowEnd(Life(9, 200, 40, "Bob"), () => { });
            Assert.True(RewardButton("share").activeSelf);
            Assert.False(RewardButton("video").activeSelf);
            Assert.False(RewardButton("invite").activeSelf);
            stars = save.Stars;
            Panel.OnShareButton();
            Assert.Equal(stars + 500, save.Stars);
            Assert.False(RewardButton("share").activeSelf);
            Assert.NotEqual(0, save.lastSocialShareActiveTime);
        }

        [Fact]
        public void TwentiethClassicRoundWithoutAShopVisitOpensTheShopAndPaysTheRoundOnce()
        {
            SimpleArena arena = OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[2]);
            save.noVisitShop = 18;

            ShowEnd(Life(9, 30, 40, "Bob", ("Ann", 4), ("Cid", 3)), () => { });
            Assert.True(Panel.gameObject.activeSelf);
            Assert.Equal(19, save.noVisitShop);

            ShowEnd(Life(9, 30, 40, "Bob", ("Ann", 4), ("Cid", 3)), () => { });

            Assert.Equal(100 + 60 + 60, save.Stars);
            Assert.Equal(28 + 28, save.Trophy);
            Assert.NotNull(GameManager.Instance.Find(GameManager.LevelArguments.CharacterShop));
            Assert.Same(arena.Settings, ChosenSettings());
            Assert.True(loading.CurrentState);
            Assert.Equal(1, ActiveSceneAfterLoad());
        }

        [Fact]
        public void EnoughTrophiesUnlockTheNextArenaWithTheMapsAnimation()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0], ui => ArenaMapTests.BuildMap(5, out _).Init(ArenasSettings.Current.simpleArenas[0]));
            ArenaCell[] cells = Object.FindObjectOfType<ArenaSelect>().GetComponentsInChildren<ArenaCell>(true);
            save.Trophy = 90;

            BaseEndGame.Show(Life(7, 30, 40, "Bob", ("Ann", 4), ("Cid", 3)), () => { }, false, true);

            Assert.Equal(1, save.currentArena);
            Assert.Equal(1, save.maxCurrentArena);
            Assert.Contains("Progression:Complete:Classic:0", GameAnalyticsSDK.GameAnalytics.Events);
            Assert.Same(ArenasSettings.Current.simpleArenas[1], ChosenSettings());
            Panel.OnBuyButton();
            Assert.False(loading.CurrentState);
            Assert.True(Host.RunUntil(() => ArenaCell.isAnimNow, 50));
            Assert.True(cells[1].GetComponent<Animation>().IsPlaying("OpenArenaAnim"));
        }

        [Fact]
        public void ProRoundsKeepTheirOwnBestAndNeverMoveTheArena()
        {
            OpenArena<SimpleArena1>("SimpleArena1", ArenasSettings.Current.simpleArenas1[0]);
            save.Trophy = 90;

            ShowEnd(Life(7, 30, 40, "Bob", ("Ann", 4), ("Cid", 3)), () => { });

            Assert.Equal(110, save.Trophy);
            Assert.Equal(0, save.currentArena);
            Assert.Null(ChosenSettings());
            Assert.Equal(7, save.proBestScore);
            Assert.Equal(0, save.classicBestScore);
        }

        [Fact]
        public void TrophiesFallingPastTheReturnMarginMoveBackAnArenaButNotWithinIt()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[1]);
            save.currentArena = save.maxCurrentArena = 1;
            save.Trophy = 58;
            bool resumed = false;

            ShowEnd(Life(0, 0, 40, "Bob"), () => resumed = true);
            Assert.Equal(55, save.Trophy);
            Assert.Equal(1, save.currentArena);
            Assert.Null(ChosenSettings());

            save.Trophy = 52;
            ShowEnd(Life(0, 0, 40, "Bob"), () => resumed = true);
            Assert.Equal(0, save.currentArena);
            Assert.Equal(1, save.maxCurrentArena);
            Assert.Same(ArenasSettings.Current.simpleArenas[0], ChosenSettings());

            Panel.OnBuyButton();
            Assert.False(resumed);
            Assert.True(loading.CurrentState);
        }
    }
}
