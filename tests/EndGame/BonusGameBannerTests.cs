using System;
using System.Linq;
using Io;
using Io.Ads;
using Io.Location;
using Io.Location.Arenas;
using Io.UI.Rent;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.EndGame
{
    public class BonusGameBannerTests : EndGameTest
    {
        private MiniGameBanner DeathWithBanner()
        {
            ShowEnd(Life(3, 10, 20, "Bob", ("Ann", 1)), () => { });
            return Panel.GetComponentInChildren<MiniGameBanner>();
        }

        [Fact]
        public void BannerCountsDownThenOffersTheBonusRoundAndStartLoadsBubbles()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            RealDateTime.InitTime();
            Assert.True(Host.RunUntil(() => RealDateTime.isInitialized, 600));
            MiniGameBanner banner = DeathWithBanner();
            Assert.Matches("^00:0[45]:[0-9]{2}$", TextOf(banner, "timer"));

            banner.StartGame();
            Assert.False(ActiveOf(banner, "blow"));

            save.nextBonusGameTime = RealDateTime.Now.AddSeconds(-1).Ticks;
            Host.Frame();
            Assert.True(ActiveOf(banner, "blow"));
            Assert.False(ActiveOf(banner, "timer"));
            Assert.True(save.miniGameWasPush);
            Assert.True(UnityEngine.Object.FindObjectsOfType<MiniGamePopUp>().Single().gameObject.activeSelf);

            banner.StartGame();
            Assert.Equal(1, save.bonusGamePlayerCount);
            Host.RunFor(3);
            banner.StartGame();

            Assert.Equal(2, save.bonusGamePlayerCount);
            Assert.False(save.miniGameWasPush);
            Assert.InRange(new DateTime(save.nextBonusGameTime), RealDateTime.Now.AddMinutes(9.9), RealDateTime.Now.AddMinutes(10));
            Assert.Equal("SimpleArena", GameManager.Instance.Find(GameManager.LevelArguments.ArenaName).Value.Value);
            Assert.Same(ArenasSettings.Current.simpleArenas[0], GameManager.Instance.Find(GameManager.LevelArguments.SettingsNumber).Value.Value);
            Assert.True(loading.mainObject.activeSelf);
            Assert.Equal("Bubbles", Host.BuildScenes[ActiveSceneAfterLoad()]);
            AssertNoException();
        }

        [Fact]
        public void PopUpOkStartsTheBonusRoundAndCloseDismissesIt()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            save.nextBonusGameTime = DateTime.UtcNow.AddSeconds(-1).Ticks;
            DeathWithBanner();
            MiniGamePopUp popUp = UnityEngine.Object.FindObjectsOfType<MiniGamePopUp>().Single();

            popUp.Close();
            Assert.False(popUp.gameObject.activeSelf);

            MiniGamePopUp.CreatePanel(Panel.transform);
            Assert.True(popUp.gameObject.activeSelf);
            popUp.Ok();

            Assert.Equal(2, save.bonusGamePlayerCount);
            Assert.InRange(new DateTime(save.nextBonusGameTime), DateTime.UtcNow.AddMinutes(9.9), DateTime.UtcNow.AddMinutes(10));
            Assert.Equal("Bubbles", Host.BuildScenes[ActiveSceneAfterLoad()]);
        }

        [Fact]
        public void BannerHidesWhenThePanelClosesAndInDuels()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            MiniGameBanner banner = DeathWithBanner();

            Panel.OnPlayButton();
            Assert.False(banner.gameObject.activeSelf);

            DeathWithBanner();
            Assert.True(banner.gameObject.activeSelf);
            ArenaHelper.currentMode = Mode.Duel;
            MiniGameBanner.CreateBanner(Panel.GetComponent<RectTransform>(), true, false);
            Assert.False(banner.gameObject.activeSelf);
        }

        [Fact]
        public void MenuBannerWaitsForNetworkTimeAndNeverPopsUp()
        {
            SceneManager.LoadScene(1);
            Host.Frame();
            save = Io.Helpers.SaveSystem.Saver.GetCurrenetSave();
            save.tutorialNeed = false;
            save.nextBonusGameTime = 0;
            MiniGameBanner banner = Build<MiniGameBanner>("MiniGameBanner", b =>
            {
                Set(b, "isInitFromStart", true);
                BannerParts(b);
            }, Ui<Canvas>("Canvas").transform);

            Host.Frame();
            Assert.False(banner.gameObject.activeSelf);
            RealDateTime.InitTime();
            Assert.True(Host.RunUntil(() => banner.gameObject.activeSelf, 600));
            Host.Frame();

            Assert.True(ActiveOf(banner, "blow"));
            Assert.False(save.miniGameWasPush);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<MiniGamePopUp>());
        }
    }
}
