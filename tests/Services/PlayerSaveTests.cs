using System;
using System.IO;
using System.Threading;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.UI.Main;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Services
{
    public class PlayerSaveTests : GameTest
    {
        /// <summary>The next start of the game: the save is read again from its file.</summary>
        private static Save Relaunch()
        {
            SetStatic(typeof(Saver), "currentSave", null);
            return Saver.GetCurrenetSave();
        }

        /// <summary>The player presses Connect in the settings and signs in to Play Games.</summary>
        private static void SignIn()
        {
            Build<SettingsPanel>("Settings", panel =>
            {
                Set(panel, "connectedButton", Ui<Image>("Connect"));
                Set(panel, "connectedIndicator", Ui<Text>("Connected"));
            }).Connect();
        }

        [Fact]
        public void NewPlayerSaveIsWrittenInTheBackgroundAndReadBackWithCoinsMasked()
        {
            Saver.Init();
            Save save = Saver.GetCurrenetSave();

            Assert.Equal(GameSettings.Loaded.moneyOnStart, save.Stars);
            Assert.Equal(3, save.openedCharacters.Count);
            Assert.True(save.tutorialNeed);
            Assert.True(new DateTime(save.nextShowPack) > DateTime.UtcNow.AddHours(23));
            Assert.Equal(Application.version, save.version);

            UnityEngine.Random.InitState(7);
            save.Stars += 25;
            Saver.SaveSave();
            Assert.True(ServiceData.WaitFor(() => File.Exists(Saver.SavePath)));

            Save loaded = Relaunch();
            Assert.Equal(save.id, loaded.id);
            Assert.Equal(125, loaded.Stars);
            Assert.NotEqual(125, Get<int>(loaded, "stars"));
        }

        [Fact]
        public void EmptyOrCorruptSaveFileGivesANewSave()
        {
            File.WriteAllBytes(Saver.SavePath, new byte[0]);
            Assert.Equal(GameSettings.Loaded.moneyOnStart, Saver.GetCurrenetSave().Stars);
            Assert.Contains(Host.Log, line => line.Contains("Save file is empty!"));

            File.WriteAllBytes(Saver.SavePath, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 });
            Save save = Relaunch();
            Assert.Equal(GameSettings.Loaded.moneyOnStart, save.Stars);
            Assert.True(save.tutorialNeed);
            Assert.Contains(Host.Log, line => line.Contains("Fild to deserialize save"));
        }

        [Fact]
        public void LoadedSaveIsRepairedAndSharesNoAdsWithThePrefs()
        {
            var stored = new Save { version = Application.version, startLevel = 0, buyedStartLevel = { 10, 20 }, noAds = true };
            stored.endGameSave.currentBuyLifeCost = -4;
            ServiceData.WriteSaveFile(stored);

            Save save = Saver.GetCurrenetSave();
            Assert.Equal(0, save.endGameSave.currentBuyLifeCost);
            Assert.Equal(20, save.startLevel);
            Assert.Equal(1, PlayerPrefs.GetInt("NoAds", 0));

            ServiceData.WriteSaveFile(new Save { version = Application.version });
            Assert.True(Relaunch().noAds);
        }

        [Fact]
        public void OldSavesAreMigratedByTheirVersion()
        {
            var oneFiveTwo = new Save { version = "1.5.2", boostLevel = 2 };
            oneFiveTwo.endGameSave.count = 9;
            ServiceData.WriteSaveFile(oneFiveTwo);
            Store();
            Save save = Saver.GetCurrenetSave();
            Assert.Equal(0, save.endGameSave.count);
            Assert.Contains(2, save.buyedBoost);
            Assert.False(save.noAds);
            Assert.Equal(Application.version, save.version);

            var beforeOneSix = new Save { version = string.Empty, starsModificator = 8, openedCharacters = { "c3e0cb6e-64a4-4dff-a3a4-7004cbeaf64c" } };
            beforeOneSix.openedCharacters.Remove("6542b236-f3c5-463d-9f9e-23033f8bd9d2");
            ServiceData.WriteSaveFile(beforeOneSix);
            save = Relaunch();
            Assert.Contains("6542b236-f3c5-463d-9f9e-23033f8bd9d2", save.openedCharacters);
            Assert.True(save.noAds && save.noTimer);
            Assert.True(save.isNeedToShowBestChar);
            Assert.Empty(save.hideChar);
            Assert.Equal(Application.version, save.version);

            var oneSixFour = new Save { version = "1.6.4", buyedPacks = { "MegaPack" } };
            oneSixFour.endGameSave.count = 9;
            ServiceData.WriteSaveFile(oneSixFour);
            PlayerPrefs.SetInt("NoAds", 0);
            save = Relaunch();
            Assert.Equal(9, save.endGameSave.count);
            Assert.True(save.noAds);
        }

        [Fact]
        public void CoinsSpentLocallyDoNotCountAsEarnedWhenTheCloudCopyHasEarnedMore()
        {
            Saver.GetCurrenetSave().RemoveStars(60);
            ServiceData.WriteCloudSave(new Save { version = Application.version, Stars = 120 });

            SignIn();

            Assert.Equal(120, Saver.GetCurrenetSave().Stars);
        }

        [Fact]
        public void RicherCloudCopyIsMergedAfterSignInAndTheMergeIsUploadedOnPause()
        {
            Save local = Saver.GetCurrenetSave();
            local.classicBestScore = 70;
            var cloud = new Save { version = Application.version, Stars = 900, classicBestScore = 40, openedCharacters = { "cloud-only" } };
            ServiceData.WriteCloudSave(cloud);

            SignIn();

            Save merged = Saver.GetCurrenetSave();
            Assert.Equal(900, merged.Stars);
            Assert.Equal(70, merged.classicBestScore);
            Assert.Contains("cloud-only", merged.openedCharacters);

            merged.Stars += 1;
            Host.SetPause(true);
            Assert.Equal(901, ServiceData.ReadCloudSave().Stars);
            Assert.Equal(901, Relaunch().Stars);
        }

        [Fact]
        public void CorruptLocalSaveIsRestoredFromTheCloudOnSignIn()
        {
            ServiceData.WriteCloudSave(new Save { version = Application.version, Stars = 500 });
            File.WriteAllBytes(Saver.SavePath, new byte[40]);
            Assert.Equal(GameSettings.Loaded.moneyOnStart, Saver.GetCurrenetSave().Stars);

            SignIn();

            Assert.Equal(500, Saver.GetCurrenetSave().Stars);
        }

        [Fact]
        public void ResetAndQuitWriteTheSaveAtOnceAndQuitStopsTheWriter()
        {
            string oldId = Saver.GetCurrenetSave().id;
            Saver.Reset();
            Save save = Relaunch();
            Assert.NotEqual(oldId, save.id);

            Saver.SaveSave();
            Thread writer = GetStatic<Thread>(typeof(Saver).Assembly.GetType("Io.Helpers.SaveSystem.ThreadSaver"), "saveThread");
            save.Stars = 333;

            Host.Quit();

            Assert.True(writer.Join(2000));
            Assert.Equal(333, Relaunch().Stars);
        }
    }
}
