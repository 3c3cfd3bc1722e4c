using System.Linq;
using Io.Ads;
using Io.Ads.Packages;
using Io.Helpers.SaveSystem;
using Io.UI.CoinShop;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Shop
{
    public class SpecialOfferTests : ShopTest
    {
        private readonly RectTransform canvas;

        public SpecialOfferTests()
        {
            canvas = Canvas();
        }

        private SpecialOfferPanel ShopPanel()
        {
            Store();
            var panel = Build<SpecialOfferPanel>("SpecialOffer", OfferPanelParts, canvas);
            Host.Frame();
            return panel;
        }

        private static void OfferPrefab()
        {
            Store();
            MiniGamePrefabs();
            OfferShopPrefab();
        }

        private static string Text(SpecialOfferPanel panel, string field)
        {
            return Get<Text>(panel, field).text;
        }

        private static string[] Cells(SpecialOfferPanel panel)
        {
            Transform content = Get<Transform>(panel, "content");
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).Find("Name")?.GetComponent<Text>().text).ToArray();
        }

        [Fact]
        public void OfferShowsTheStarterPackWithOldPriceAndDiscount()
        {
            SpecialOfferPanel panel = ShopPanel();

            Assert.Equal("Starter Pack", Text(panel, "offerName"));
            Assert.Equal("$0.99", Text(panel, "newPrice"));
            Assert.Equal("$2.97", Text(panel, "oldPrice"));
            Assert.Equal("67%", Text(panel, "percentSale"));
            Assert.Equal(new[] { "6000", "2<size=30> </size>x", "+LVL 5" }, Cells(panel));
            Transform content = Get<Transform>(panel, "content");
            Assert.True(content.GetChild(0).Find("Plus").gameObject.activeSelf);
            Assert.False(content.GetChild(2).Find("Plus").gameObject.activeSelf);
            Assert.False(Get<GameObject[]>(panel, "oneOfferDelete")[0].activeSelf);
            Assert.False(Get<GameObject>(panel, "noAdsStationar").activeSelf);
        }

        [Fact]
        public void OpenedPacksArePagedAndBoughtInTheStore()
        {
            Saver.GetCurrenetSave().openPacks.AddRange(new[] { PackCollector.AllPacks[3].inAppId, PackCollector.AllPacks[1].inAppId });
            SpecialOfferPanel panel = ShopPanel();
            Assert.True(Get<GameObject[]>(panel, "oneOfferDelete")[0].activeSelf);

            panel.Next();
            Assert.Equal("Warrior pack", Text(panel, "offerName"));
            Assert.True(Get<GameObject>(panel, "noAdsStationar").activeSelf);
            panel.Next();
            panel.Next();
            Assert.Equal("Giant pack", Text(panel, "offerName"));
            Assert.Equal(new[] { "8<size=30> </size>x", "+LVL 25", null }, Cells(panel));
            Assert.False(Get<GameObject>(panel, "noAdsStationar").activeSelf);
            panel.Prev();
            Assert.Equal("Warrior pack", Text(panel, "offerName"));

            int stars = Saver.GetCurrenetSave().Stars;
            UnityPurchasing.answerPaid = true;
            panel.BuyPack();

            var save = Saver.GetCurrenetSave();
            Assert.Equal(stars + 25000, save.Stars);
            Assert.Equal(4, save.starsModificator);
            Assert.Equal(15, save.startLevel);
            Assert.True(save.noAds && save.noTimer);
        }

        [Fact]
        public void PremiumAndCharacterRewardsShowTheirOwnCells()
        {
            OfferPrefab();
            var pack = new Pack
            {
                name = "Special",
                inAppId = "com.example.game.store.items.special",
                elements = new[]
                {
                    new PackElement { reward = ElementReward.Premium, priceFrom = InAppPurchasingManager.NoConsumableKeysToIds["Premium"] },
                    new PackElement { reward = ElementReward.Character, value = "85", priceFrom = InAppPurchasingManager.ConsumableKeysToIds["6000Stars"] }
                }
            };

            SpecialOfferPanel.ShowOneOffer(pack, canvas);

            Transform content = Get<Transform>(canvas.GetComponentInChildren<SpecialOfferPanel>(), "content");
            Assert.Equal("Premium", content.GetChild(0).Find("Name").GetComponent<Text>().text);
            var character = content.GetChild(1).GetComponentInChildren<NewCharacterCell>();
            Assert.Equal("85", character.id);
            Assert.False(content.GetChild(1).Find("Image").GetComponent<Image>().enabled);
        }
    }
}
