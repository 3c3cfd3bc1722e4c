using GameAnalyticsSDK;
using GooglePlayGames;
using Io;
using Io.Ads;
using Io.Helpers.SaveSystem;
using Io.Location;
using Io.UI;
using Io.UI.Main;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menus
{
    public class MainMenuTests : MenuTest
    {
        private MainMenu menu;

        /// <summary>The main scene: overlay, store, the menu screens and the loader that shows the menu after 0.5 s; runs until it does.</summary>
        private void OpenMenu()
        {
            BuildLoadingPanel();
            Store();
            menu = BuildMainMenu();
            BuildModeSelect();
            BuildCharacterShop();
            Screen<UILayout>(UILayout.Layout.CoinShop);
            Screen<UILayout>(UILayout.Layout.DebugPanel);
            Screen<UILayout>(UILayout.Layout.Info);
            Screen<UILayout>(UILayout.Layout.Settings);
            Build<MenuLoader>("MenuLoader");
            Host.RunUntil(() => menu.gameObject.activeSelf, 100);
        }

        private string Name
        {
            get { return Get<InputField>(menu, "nameField").text; }
            set { Get<InputField>(menu, "nameField").text = value; }
        }

        [Fact]
        public void MenuShowsNameCoinsTrophiesAndStartsTheServices()
        {
            PlayerPrefs.SetString("PlayerName", "Finn");
            Saver.GetCurrenetSave().Trophy = 120;

            OpenMenu();

            Assert.InRange(Time.time, 0.5f, 0.55f);
            Assert.Equal("Finn", Name);
            Assert.Equal(Saver.GetCurrenetSave().Stars.ToString(), Get<Text>(menu, "starsCount").text);
            Assert.Equal("120", Get<Text>(menu, "trophyCount").text);
            Assert.False(LoadingPanel.Instance.CurrentState);
            Assert.True(PlayGamesPlatform.Instance.IsAuthenticated());
            Assert.True(Saver.GetCurrenetSave().isLogIn);
            Assert.True(Facebook.Unity.FB.IsInitialized);
            Assert.True(InAppPurchasingManager.current.IsInitialized());
            Assert.False(Get<Button>(menu, "playWithFriend").gameObject.activeSelf);

            // The play button pulses, and the daily rewards button appears once the network time is known.
            Host.RunFor(0.2f);
            Assert.True(Get<RectTransform[]>(menu, "startButton")[0].localScale.x > 1.05f);
            Assert.True(Host.RunUntil(() => RealDateTime.isInitialized, 600));
            Assert.True(Get<GameObject>(menu, "daylyRewardsButton").activeSelf);
            Assert.NotNull(Saver.GetCurrenetSave().rewards);
        }

        [Fact]
        public void FirstMenuLoadOffersTheFeaturedCharacterOnceTimeIsKnown()
        {
            var save = Saver.GetCurrenetSave();
            save.isNeedToShowBestChar = true;
            save.bestCharNextTime = 0;
            FeaturedBannerPrefab();

            OpenMenu();
            Assert.True(Host.RunUntil(() => RealDateTime.isInitialized, 600));

            Assert.Equal(1, save.bestCharViewTime);
            Assert.NotNull(menu.transform.Find("BestCharBaner(Clone)"));
        }

        [Fact]
        public void PlayGamesSignInIsTriedOnlyOncePerSave()
        {
            Saver.GetCurrenetSave().isLogIn = true;

            OpenMenu();

            Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());
        }

        [Fact]
        public void PlayWithoutConnectionWarnsAndStaysInTheMenu()
        {
            RegisterPopups();
            OpenMenu();
            Application.internetReachability = NetworkReachability.NotReachable;

            menu.StartGame();

            Text message = Get<Text>(Object.FindObjectOfType<MessagePanel>(), "message");
            Assert.Equal("No internet connection. Check your connection and try again.", message.text);
            Assert.True(Shown(UILayout.Layout.MainMenu));
            Assert.False(Shown(UILayout.Layout.ModeSelect));
        }

        [Fact]
        public void PlayKeepsTheTypedNameAndOpensModeSelect()
        {
            OpenMenu();
            Name = "Sharp";

            menu.StartGame();

            Assert.Equal("Sharp", PlayerPrefs.GetString("PlayerName"));
            Assert.True(Shown(UILayout.Layout.ModeSelect));
            Assert.False(Shown(UILayout.Layout.MainMenu));
            Assert.Contains("Design:MainMenu:ButtonPressed:Button:Play", GameAnalytics.Events);
        }

        [Fact]
        public void WithAnEmptyNameTheFieldBlinksAndNoNameIsKept()
        {
            OpenMenu();
            RawImage blink = Get<RawImage>(menu, "blinkImage");
            Assert.Equal("", Name);

            Host.Frame();
            float first = blink.color.a;
            Host.RunFor(0.5f);
            Assert.NotEqual(first, blink.color.a);

            menu.StartGame();
            Assert.False(PlayerPrefs.HasKey("PlayerName"));
            Assert.True(Shown(UILayout.Layout.ModeSelect));

            Name = "Fin";
            Host.Frame();
            Assert.Equal(0f, blink.color.a);
        }

        [Fact]
        public void OfflinePlayLoadsTheFirstOfflineArena()
        {
            OpenMenu();

            menu.OnPlayOffline();

            Assert.True(Loading.CurrentState);
            Assert.Same(ArenasSettings.Current.offlineArenas[0], GameManager.Instance.Find(GameManager.LevelArguments.SettingsNumber).Value.Value);
            Assert.True(Host.RunUntil(() => ActiveScene == "OfflineArena", 10));
        }

        [Fact]
        public void BubblesButtonLoadsTheBonusRound()
        {
            OpenMenu();

            menu.LoadBubbles();

            Assert.True(Loading.CurrentState);
            Assert.True(Host.RunUntil(() => ActiveScene == "Bubbles", 10));
        }

        [Fact]
        public void MenuButtonsOpenTheirScreens()
        {
            OpenMenu();
            Saver.GetCurrenetSave().Stars = 777;

            menu.OpenCoinShop();
            Assert.True(Shown(UILayout.Layout.CoinShop));
            Assert.False(Shown(UILayout.Layout.MainMenu));

            UILayout.SetLayoutActive(UILayout.Layout.MainMenu);
            menu.OnCharacterShop();
            Assert.True(Shown(UILayout.Layout.CharacterShop));
            Assert.Equal("777", Get<Text>(Object.FindObjectOfType<CharacterPanel>(), "starsText").text);
            Assert.Equal(int.MinValue, Saver.GetCurrenetSave().noVisitShop);

            UILayout.SetLayoutActive(UILayout.Layout.MainMenu);
            menu.OnInfoPanel();
            Assert.True(Shown(UILayout.Layout.Info));

            UILayout.SetLayoutActive(UILayout.Layout.MainMenu);
            menu.OpenDebug();
            Assert.True(Shown(UILayout.Layout.DebugPanel));

            UILayout.SetLayoutActive(UILayout.Layout.MainMenu);
            Host.RunFor(0.8f);
            menu.OnSettingsButton();
            Assert.True(Shown(UILayout.Layout.Settings));
            Assert.False(Shown(UILayout.Layout.MainMenu));
            Assert.True(Sounding(Click));
        }

        [Fact]
        public void SettingsButtonIsIgnoredInTheFirstMomentAfterStart()
        {
            OpenMenu();
            Assert.True(Time.realtimeSinceStartup < 1.25f);

            menu.OnSettingsButton();
            Assert.False(Shown(UILayout.Layout.Settings));

            Host.RunFor(0.8f);
            menu.OnSettingsButton();
            Assert.True(Shown(UILayout.Layout.Settings));
        }

        [Fact]
        public void NameCommandsSwitchDeveloperModeAndOrdinaryNamesStay()
        {
            OpenMenu();

            Name = "SetDeveloperOn7";
            menu.OnNameChanged();
            Assert.True(Saver.GetCurrenetSave().developer);
            Assert.Equal("OK", Name);

            Name = "setdeveloperoff";
            menu.OnNameChanged();
            Assert.False(Saver.GetCurrenetSave().developer);

            Name = "Captain";
            menu.OnNameChanged();
            Assert.Equal("Captain", Name);
        }

        [Fact]
        public void ShopRedirectOpensTheCharacterShopWhoseCloseStartsTheArena()
        {
            // What the end panel queues after many Classic rounds without a shop visit.
            LocationSettings arena = ArenasSettings.Current.simpleArenas[2];
            GameManager.Instance.AddArgument(GameManager.LevelArguments.CharacterShop);
            GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, arena);

            OpenMenu();

            Assert.True(Shown(UILayout.Layout.CharacterShop));
            Assert.False(Shown(UILayout.Layout.MainMenu));
            Assert.False(Loading.CurrentState);
            Assert.Null(GameManager.Instance.GetArgument(false));

            Object.FindObjectOfType<CharacterPanel>().OnClose();
            Assert.Same(arena, GameManager.Instance.Find(GameManager.LevelArguments.SettingsNumber).Value.Value);
            Assert.True(Host.RunUntil(() => ActiveScene == "SimpleArena", 10));
        }
    }
}
