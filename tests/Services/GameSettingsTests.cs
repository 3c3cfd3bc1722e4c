using System;
using System.IO;
using System.Text;
using System.Threading;
using Io;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.Encription;
using Io.Helpers.SaveSystem;
using Io.Player;
using Io.Player.Properies;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    public class GameSettingsTests : GameTest
    {
        private static string SettingsPath
        {
            get { return DataPath("GameSettings"); }
        }

        /// <summary>The next start of the game: the settings are read again.</summary>
        private static GameSettings Relaunch()
        {
            SetStatic(typeof(GameSettings), "loaded", null);
            GameSettings.Load();
            return GameSettings.Loaded;
        }

        [Fact]
        public void BackendSettingsReplaceTheDefaultsAndAreCachedUntilTheNextDay()
        {
            ServiceData.WriteDatabase("{'Android':{'168':{'GameSettings':{'moneyOnStart':250,'classicPlayerSpeed':80}}}}");
            GameSettings.Load();
            Assert.Equal(100, GameSettings.Loaded.moneyOnStart);
            var classicPlayer = ScriptableObject.CreateInstance<PlayerProperties>();
            Build<GameManager>("GameManager", manager => Set(manager, "classicPlayerProperties", classicPlayer));
            Build<DatabaseReports>("DatabaseReports");

            Host.Frame();

            Assert.True(ServiceData.WaitForSaveFile(save => save.lastGameSettingsUpdate != 0));
            long firstUpdate = Saver.GetCurrenetSave().lastGameSettingsUpdate;
            Assert.Equal(250, GameSettings.Loaded.moneyOnStart);
            Assert.Equal(80, classicPlayer.speed);
            Assert.DoesNotContain("moneyOnStart", File.ReadAllText(SettingsPath));

            ServiceData.WriteDatabase("{'Android':{'168':{'GameSettings':{'moneyOnStart':300}}}}");
            Assert.Equal(250, Relaunch().moneyOnStart);

            Saver.GetCurrenetSave().lastGameSettingsUpdate = DateTime.Now.AddDays(-2).Ticks;
            Relaunch();
            Assert.True(ServiceData.WaitForSaveFile(save => save.lastGameSettingsUpdate > firstUpdate));
            Assert.Equal(300, GameSettings.Loaded.moneyOnStart);
        }

        [Fact]
        public void BackendSettingsAreTakenOnAFrame()
        {
            ServiceData.WriteDatabase("{'Android':{'168':{'GameSettings':{'moneyOnStart':250}}}}");
            Build<DatabaseReports>("DatabaseReports");

            Assert.True(ServiceData.WaitFor(() => DatabaseReports.IsReady));

            Assert.False(SpinWait.SpinUntil(() => GameSettings.Loaded.moneyOnStart == 250, 200));
            Assert.True(ServiceData.WaitFor(() => GameSettings.Loaded.moneyOnStart == 250));
        }

        [Fact]
        public void CachedFileWithEmptyKillRewardsGetsTheDefaultTables()
        {
            File.WriteAllBytes(SettingsPath, Encriptor.Encrypt(Encoding.UTF8.GetBytes("{\"moneyOnStart\":40,\"rewardForKillToWeapons\":[],\"rewardForKillToLevel\":[]}"), Encoding.UTF8.GetBytes("YOUR_KEY_16CHARS")));

            GameSettings.Load();

            Assert.Equal(40, GameSettings.Loaded.moneyOnStart);
            Assert.Equal(new[] { 1, 1, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5 }, GameSettings.Loaded.rewardForKillToWeapons);
            Assert.Equal(new[] { 0, 1, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7 }, GameSettings.Loaded.rewardForKillToLevel);
        }

        [Fact]
        public void AndroidsOlderThanTheParticlesVersionGetNoParticles()
        {
            Environment.SetEnvironmentVariable("ANDROID_SDK_INT", "17");
            try
            {
                GameSettings.Load();
                Assert.False(GameSettings.Loaded.useParticles);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ANDROID_SDK_INT", null);
            }

            Assert.True(Relaunch().useParticles);
        }

        [Fact]
        public void RespawnWaitFollowsTheLifeTimeAndTheStarsCollected()
        {
            GameSettings settings = GameSettings.Loaded;
            int price;

            Assert.Equal(0f, settings.CalculateRespawnTime(49, 0, out price));
            Assert.Equal(0, price);

            Assert.Equal(18f, settings.CalculateRespawnTime(60, 11, out price), 3);
            Assert.Equal(18, price);
            Assert.Equal(27f, settings.CalculateRespawnTime(200, 39, out price), 3);

            Assert.Equal(60f, settings.CalculateRespawnTime(80, 16, out price), 3);
            Assert.Equal(40, price);
            Assert.Equal(90f, settings.CalculateRespawnTime(200, 40, out price), 3);

            Saver.GetCurrenetSave().noTimer = true;
            Assert.Equal(0f, settings.CalculateRespawnTime(200, 0, out price));
            Assert.Equal(0, price);
        }

        [Fact]
        public void InstallOfferComesFromTheSettingsElseFromTheCharacter()
        {
            GameSettings settings = GameSettings.Loaded;
            CharacterDatabase.Character partner = CharacterDatabase.Database.internalIdToChar["11"];

            GameSettings.InstallCharSettings offer = settings.GetFor(partner);
            Assert.Equal("com.example.partnergame", offer.gameId);
            Assert.Same(partner.installImageAndroid, offer.realSprite);

            settings.installCharSettingses = new[] { new GameSettings.InstallCharSettings { id = "11", spriteName = "other", gameId = "com.example.other" } };
            offer = settings.GetFor(partner);
            Assert.Equal("com.example.other", offer.gameId);
            Assert.NotNull(offer.realSprite);
        }

        [Fact]
        public void BonusGameDelaysGrowAndStayAtTheLastStep()
        {
            GameSettings settings = GameSettings.Loaded;

            Assert.Equal(5, settings.CalculateNextMiniGame(0));
            Assert.Equal(60, settings.CalculateNextMiniGame(3));
            Assert.Equal(180, settings.CalculateNextMiniGame(9));

            settings.bonusGameDelays = new[] { 5, 0 };
            Assert.Equal(4320, settings.CalculateNextMiniGame(1));
            Assert.Equal(4320, settings.CalculateNextMiniGame(2));
            settings.bonusGameDelays = new int[0];
            Assert.Equal(4320, settings.CalculateNextMiniGame(0));
        }
    }
}
