using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using Io;
using Io.Ads;
using Io.Ads.Packages;
using Io.Helpers.SaveSystem;
using Io.Player;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.Shop
{
    public class InAppPurchasesTests : ShopTest
    {
        [Fact]
        public void UnpaidPurchaseGrantsNothing()
        {
            InAppPurchasingManager store = Store();
            int stars = Saver.GetCurrenetSave().Stars;

            store.BuyProductId("6000Stars");

            Assert.Contains(Host.Log, l => l.Contains("OnPurchaseFailed") && l.Contains("PaymentDeclined"));
            Assert.False(store.transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(stars, Reloaded().Stars);
            Assert.Equal(0f, Saver.GetCurrenetSave().spendMoney);
        }

        [Fact]
        public void PaidPurchaseGrantsCoinsAndIsSaved()
        {
            InAppPurchasingManager store = Store();
            int stars = Saver.GetCurrenetSave().Stars;
            UnityPurchasing.answerPaid = true;

            store.BuyProductId("6000Stars");

            Assert.Equal(stars + 6000, Saver.GetCurrenetSave().Stars);
            Assert.Contains("Business:USD:99:Coins:" + InAppPurchasingManager.ConsumableKeysToIds["6000Stars"] + ":Classic", GameAnalytics.Events);
            Assert.Equal(0.99f, Saver.GetCurrenetSave().spendMoney);
            Assert.Equal(stars + 6000, Reloaded().Stars);
        }

        [Fact]
        public void ForgedReceiptGrantsNothing()
        {
            InAppPurchasingManager store = Store();
            int stars = Saver.GetCurrenetSave().Stars;
            Product product = Products().WithID(InAppPurchasingManager.ConsumableKeysToIds["6000Stars"]);
            product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"1\",\"Payload\":\"{}\"}";

            Assert.Equal(PurchaseProcessingResult.Complete, store.ProcessPurchase(new PurchaseEventArgs(product)));

            Assert.Contains(Host.Log, l => l.EndsWith("Invalid receipt, not unlocking content"));
            Assert.Equal(stars, Saver.GetCurrenetSave().Stars);
        }

        [Fact]
        public void PremiumOpensEveryEnabledCharacterAndRemovesAdsAndTimer()
        {
            InAppPurchasingManager store = Store();
            UnityPurchasing.answerPaid = true;

            store.BuyProductId("Premium");

            var save = Reloaded();
            Assert.True(save.premium && save.noAds && save.noTimer);
            Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));
            Assert.Empty(save.hideChar);
            Assert.Contains(CharacterDatabase.Database.internalIdToChar["91"].id, save.openedCharacters);
            // Disabled by the instant settings: stays locked.
            Assert.DoesNotContain(CharacterDatabase.Database.internalIdToChar["46"].id, save.openedCharacters);
            Assert.Equal(save.openedCharacters.Count, save.openedCharacters.Distinct().Count());
        }

        [Fact]
        public void UpgradesKeepTheHighestLevelAndMultiplierButTheLastBoost()
        {
            InAppPurchasingManager store = Store();
            UnityPurchasing.answerPaid = true;
            bool timerBought = false;

            store.BuyProductId("Lvl20");
            store.BuyProductId("Lvl5");
            store.BuyProductId("8x");
            store.BuyProductId("2x");
            store.BuyProductId("Boost4");
            store.BuyProductId("Boost2");

            var save = Reloaded();
            Assert.Equal(20, save.startLevel);
            Assert.Equal(new[] { 5, 20 }, save.buyedStartLevel.OrderBy(l => l));
            Assert.Equal(8, save.starsModificator);
            Assert.Equal(2, save.boostLevel);
            Assert.True(save.noAds && save.noTimer);

            store.BuyNoTimer(() => timerBought = true);
            Assert.True(timerBought);
        }

        [Fact]
        public void LevelThatRemovesAdsKeepsTheTimer()
        {
            InAppPurchasingManager store = Store();
            UnityPurchasing.answerPaid = true;

            store.BuyProductId("Lvl25");

            Assert.True(Saver.GetCurrenetSave().noAds);
            Assert.False(Saver.GetCurrenetSave().noTimer);
        }

        [Fact]
        public void SpendingMoreThanAPackCostsOpensThePacks()
        {
            InAppPurchasingManager store = Store();
            UnityPurchasing.answerPaid = true;

            store.BuyProductId("NoAds");
            Assert.Empty(Saver.GetCurrenetSave().openPacks);

            store.BuyProductId("3000Stars");
            Assert.Equal(PackCollector.AllPacks.Select(p => p.inAppId), Saver.GetCurrenetSave().openPacks);
        }

        [Fact]
        public void CoinPricesComeFromTheBackendOnceADay()
        {
            File.WriteAllText(DataPath("FirebaseDatabase.json"), Prices(3500));
            InAppPurchasingManager store = Store();
            UnityPurchasing.answerPaid = true;

            new GameObject("Database").AddComponent<DatabaseReports>();
            Assert.True(RunUntilAnswered(() => Saver.GetCurrenetSave().lastLoadCostTime != 0));
            store.BuyProductId("3000Stars");
            int stars = Saver.GetCurrenetSave().Stars;
            Assert.Equal(3500, InAppPurchasingManager.Costs.prices[0].cost);

            // Next start on the same day: the cached prices, not the backend's new ones.
            Saver.SaveSave(true);
            File.WriteAllText(DataPath("FirebaseDatabase.json"), Prices(4000));
            SetStatic(typeof(InAppPurchasingManager), "Costs", null);
            store.LoadPrices();
            store.BuyProductId("3000Stars");

            Assert.Equal(stars + 3500, Saver.GetCurrenetSave().Stars);
        }

        private static string Prices(int cost)
        {
            return "{\"Android\":{\"168\":{\"InAppPrices\":{\"prices\":[{\"id\":\"3000Stars\",\"cost\":" + cost + "}]}}}}";
        }

        private static ProductCollection Products()
        {
            return GetStatic<IStoreController>(typeof(InAppPurchasingManager), "m_StoreController").products;
        }
    }
}
