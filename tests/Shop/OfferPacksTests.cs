using System;
using System.IO;
using System.Linq;
using Io;
using Io.Ads;
using Io.Ads.Packages;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.Shop
{
    public class OfferPacksTests : ShopTest
    {
        private static readonly string RemotePack = "{\"allPacks\":[{\"name\":\"Remote pack\",\"inAppId\":\"com.example.game.store.items.remotepack\","
            + "\"noAds\":true,\"openByDef\":true,\"condType\":0,\"elements\":[{\"reward\":0,\"value\":\"9000\",\"priceFrom\":\"" + InAppPurchasingManager.ConsumableKeysToIds["6000Stars"] + "\"}]}],"
            + "\"initialDelay\":2,\"delayToShow\":3,\"delayToShowEachPack\":1,\"maxDelay\":5}";

        [Fact]
        public void BuiltInCatalogueServesUntilTheBackendAnswers()
        {
            Assert.Equal(new[] { "Starter Pack", "Warrior pack", "Chief Pack", "Giant pack", "VIP pack" }, PackCollector.AllPacks.Select(p => p.name));
            Assert.Equal(1, PackCollector.DelayToShow);
            Assert.Equal(2, PackCollector.MaxDelay);
            var save = Saver.GetCurrenetSave();
            Assert.Equal(1, save.currentDelay);
            Assert.InRange(new DateTime(save.nextShowPack) - DateTime.UtcNow, TimeSpan.FromHours(23.9), TimeSpan.FromDays(1));
        }

        [Fact]
        public void BackendCatalogueReplacesTheBuiltInOneAndIsCached()
        {
            File.WriteAllText(DataPath("FirebaseDatabase.json"), "{\"Android\":{\"168\":{\"PackCollection\":" + RemotePack + "}}}");
            InAppPurchasingManager store = Store();
            Assert.Equal(5, PackCollector.AllPacks.Length);

            new GameObject("Database").AddComponent<DatabaseReports>();
            // The refresh ends by handing the save, with the fetch time, to the writer thread.
            Type writer = typeof(Saver).Assembly.GetType("Io.Helpers.SaveSystem.ThreadSaver");
            Assert.True(RunUntilAnswered(() => GetStatic<Save>(writer, "currentSave")?.lastLoadPackageTime > 0));
            Assert.NotEqual(0, Written(s => s.lastLoadPackageTime != 0).lastLoadPackageTime);

            Assert.Equal("Remote pack", PackCollector.AllPacks.Single().name);
            Assert.Equal(0.99f, store.GetPriceDec("com.example.game.store.items.remotepack", out string price));
            SetStatic(typeof(PackCollector), "loaded", null);
            Assert.Equal(5, PackCollector.MaxDelay);
            Assert.Equal("Remote pack", PackCollector.AllPacks.Single().name);
        }

        [Fact]
        public void BackendCatalogueReachesTheListenersOnTheMainThread()
        {
            File.WriteAllText(DataPath("FirebaseDatabase.json"), "{\"Android\":{\"168\":{\"PackCollection\":" + RemotePack + "}}}");
            Store();
            int thread = 0;
            PackCollector.OnPacksReload += () => thread = Environment.CurrentManagedThreadId;
            Assert.Equal(5, PackCollector.AllPacks.Length);

            new GameObject("Database").AddComponent<DatabaseReports>();

            Assert.True(RunUntilAnswered(() => thread != 0));
            Assert.Equal(Environment.CurrentManagedThreadId, thread);
        }

        [Fact]
        public void PackGrantsItsRewardsWithDefaultsForUnreadableValues()
        {
            SetStatic(typeof(PackCollector), "loaded", JsonUtility.FromJson<PackCollector>(
                "{\"allPacks\":[{\"name\":\"Odd pack\",\"inAppId\":\"com.example.game.store.items.oddpack\",\"noAds\":true,\"elements\":["
                + "{\"reward\":0,\"value\":\"lots\"},{\"reward\":1,\"value\":\"\"},{\"reward\":2,\"value\":\"?\"},{\"reward\":4,\"value\":\"nobody\"}]}]}"));
            InAppPurchasingManager store = Store();
            int stars = Saver.GetCurrenetSave().Stars;
            UnityPurchasing.answerPaid = true;

            store.BuyProductWithAppStoreId("com.example.game.store.items.oddpack");

            var save = Reloaded();
            Assert.Equal(stars + 100000, save.Stars);
            Assert.Equal(8, save.starsModificator);
            Assert.Equal(25, save.startLevel);
            Assert.Equal("adba232f-9ea1-4009-b5a0-5cfec2caff75", save.currentCharacter);
            Assert.Contains(save.currentCharacter, save.openedCharacters);
            Assert.True(save.noAds && save.noTimer);
            Assert.Equal(new[] { "com.example.game.store.items.oddpack" }, save.buyedPacks);
        }
    }
}
