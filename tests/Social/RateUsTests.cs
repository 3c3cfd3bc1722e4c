using System.Linq;
using GameAnalyticsSDK;
using Io;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.Player;
using Io.UI;
using Io.UI.Main;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    public class RateUsTests : GameTest
    {
        private static string RateCharacter
        {
            get { return CharacterDatabase.Database.characters.Single(c => c.buyMode == CharacterDatabase.BuyMode.Rate).id; }
        }

        /// <summary>The UIPrefabs/RatePanel prefab: the panel and the window it shows and hides.</summary>
        private static GameObject RegisterPanel()
        {
            Ui<Canvas>("Canvas").gameObject.SetActive(true);
            return RatePanelPrefab();
        }

        private static GameObject Window
        {
            get { return Get<GameObject>(Object.FindObjectOfType<RatePanel>(), "targetGameObject"); }
        }

        [Fact]
        public void ALongStoreVisitCountsAsRatedAndUnlocksTheRateCharacters()
        {
            RegisterPanel();
            PlayerPrefs.SetInt("audio", 0);
            Build<InfoPanel>("Info").Rate();
            Host.Frame();
            Assert.True(Window.activeSelf);

            Object.FindObjectOfType<RatePanel>().OnRateClick();
            Host.SetFocus(false);
            Host.RunFor(GameSettings.Loaded.rateSettings.timeOut + 1);
            Host.SetFocus(true);

            Assert.Equal(new[] { GameSettings.Loaded.rateSettings.url }, Application.OpenedUrls);
            Assert.True(Saver.GetCurrenetSave().rate);
            Assert.Contains(RateCharacter, Saver.GetCurrenetSave().openedCharacters);
            Assert.False(Window.activeSelf);
            Assert.Equal(GameManager.BackgroundWorkMode.Short, GameManager.BackgroundMode);
            Assert.Contains("Design:RateUs:ActionComplete:Action:RateNow", GameAnalytics.Events);
            bool? rated = null;
            RatePanel.DoWithowtShow(r => rated = r);
            Assert.True(rated);
            Assert.Single(Application.OpenedUrls);
        }

        [Fact]
        public void AShortStoreVisitIsNotARating()
        {
            RegisterPanel();
            bool? rated = null;

            RatePanel.DoWithowtShow(r => rated = r);
            Host.SetFocus(false);
            Host.RunFor(GameSettings.Loaded.rateSettings.timeOut / 2f);
            Host.SetFocus(true);

            Assert.False(rated);
            Assert.False(Saver.GetCurrenetSave().rate);
            Assert.DoesNotContain(RateCharacter, Saver.GetCurrenetSave().openedCharacters);
            Assert.False(Window.activeSelf);
        }

        [Fact]
        public void LaterHoldsThePromptBackForLaterCountShows()
        {
            RegisterPanel();
            RatePanel.Show(true);
            Object.FindObjectOfType<RatePanel>().OnLaterClick();
            Assert.False(Window.activeSelf);

            int held = 0;
            while (!RatePanel.Show())
            {
                held++;
            }

            Assert.Equal(GameSettings.Loaded.rateSettings.laterCount - 1, held);
            Assert.True(Window.activeSelf);
            Assert.Equal(2, PlayerPrefs.GetInt("RateUs"));
        }
    }
}
