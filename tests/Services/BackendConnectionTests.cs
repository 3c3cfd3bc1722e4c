using System;
using System.IO;
using System.Linq;
using System.Text;
using Io;
using Io.Ads;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.Encription;
using Io.Helpers.SaveSystem;
using Io.Location;
using Io.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    public class BackendConnectionTests : GameTest
    {
        private static string ArenasCachePath
        {
            get { return Application.persistentDataPath + "ArenasSettings.json"; }
        }

        private static int PriceOf(string key)
        {
            return InAppPurchasingManager.Costs.prices.First(p => p.id == key).cost;
        }

        [Fact]
        public void SignInLoadsSettingsPricesAndArenasFromTheConfigNode()
        {
            File.WriteAllText(DataPath("InstanteSettings.json"), "{\"alternativeConfig\":\"b\"}");
            ServiceData.WriteDatabase("{'Android':{'168':{'GameSettings':{'moneyOnStart':1}},'168b':{" +
                "'GameSettings':{'moneyOnStart':250}," +
                "'CharacterPrices':{'cost':[{'id':'2','cost':777}]}," +
                "'InAppPrices':{'prices':[{'id':'3000Stars','cost':3500}]}," +
                "'ArenasSettings':{'simpleArenas':[{'trophyMin':0,'playerCount':9}]}}}}");
            InstantSettings.Load();
            GameSettings.Load();
            Store();
            int readyCalls = 0;
            DatabaseReports.OnReady += () => readyCalls++;
            Build<DatabaseReports>("DatabaseReports");

            Host.Frame();

            Assert.True(ServiceData.WaitForSaveFile(save => save.lastGameSettingsUpdate != 0));
            Assert.True(ServiceData.WaitFor(() => Saver.GetCurrenetSave().lastLoadCostTime != 0
                && File.Exists(DataPath("CharacterPrices.json")) && File.ReadAllText(DataPath("CharacterPrices.json")).EndsWith("}")
                && File.Exists(ArenasCachePath) && File.ReadAllText(ArenasCachePath).EndsWith("}")));
            Assert.True(DatabaseReports.IsReady);
            Assert.Equal(1, readyCalls);
            Assert.Equal(250, GameSettings.Loaded.moneyOnStart);
            Assert.Equal(777, CharacterDatabase.Database.internalIdToChar["2"].cost);
            Assert.Equal(3500, PriceOf("3000Stars"));
            Assert.Equal(9, ArenasSettings.Current.simpleArenas.Single().playerCount);

            var again = Build<DatabaseReports>("DatabaseReports");
            Host.Frame();
            Assert.True(again == null);
        }

        [Fact]
        public void SignInTellsTheGameOnTheMainThread()
        {
            Store();
            int thread = 0;
            DatabaseReports.OnReady += () => thread = Environment.CurrentManagedThreadId;
            Build<DatabaseReports>("DatabaseReports");

            Assert.True(ServiceData.WaitFor(() => thread != 0));
            Assert.Equal(Environment.CurrentManagedThreadId, thread);
        }

        [Fact]
        public void FailedSignInKeepsTheCachedPrices()
        {
            File.WriteAllText(DataPath("CharacterPrices.json"), "{\"cost\":[{\"id\":\"2\",\"cost\":555}]}");
            File.WriteAllBytes(DataPath("LastPSettings"), Encriptor.Encrypt(Encoding.UTF8.GetBytes("{\"prices\":[{\"id\":\"3000Stars\",\"cost\":3100}]}"), Encoding.UTF8.GetBytes("PRICES_CACHE_KEY")));
            Application.internetReachability = NetworkReachability.NotReachable;
            GameSettings.Load();
            Store();
            Build<DatabaseReports>("DatabaseReports");

            Host.Frame();

            Assert.True(ServiceData.WaitFor(() => PriceOf("3000Stars") == 3100));
            Assert.Equal(555, CharacterDatabase.Database.internalIdToChar["2"].cost);
            Assert.Contains(Host.Log, line => line.StartsWith("Log: Autorize faild"));
            Assert.False(DatabaseReports.IsReady);
            Assert.Null(DatabaseReports.GetGameSettings());
            Assert.Equal(5, ArenasSettings.Current.simpleArenas.Length);
        }
    }
}
