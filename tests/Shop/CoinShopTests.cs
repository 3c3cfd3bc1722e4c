using System.Linq;
using Io.Helpers.SaveSystem;
using Io.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Shop
{
    public class CoinShopTests : ShopTest
    {
        private Transform content;
        private Text stars;
        private Image noAds;
        private GameObject specialOffer;
        private readonly Sprite noAdsActive = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero, 100);

        private CoinMenu Shop(params string[] products)
        {
            Store();
            return Build<CoinMenu>("CoinShop", menu =>
            {
                content = Child("Content", menu.transform).transform;
                foreach (string id in products)
                {
                    GameObject item = Child(id, content);
                    item.AddComponent<Image>();
                    item.AddComponent<Button>();
                    Child<Text>("Name", item.transform);
                    Child<Text>("Cost", item.transform);
                }

                noAds = Child<Image>("NoAds", menu.transform);
                Child<Text>("Cost", noAds.transform);
                stars = Child<Text>("Stars", menu.transform);
                specialOffer = Child("SpecialOffer", menu.transform);
                Set(menu, "content", content);
                Set(menu, "starsText", stars);
                Set(menu, "noAds", noAds);
                Set(menu, "noAdsActive", noAdsActive);
                Set(menu, "specialOfferShop", specialOffer);
                Set(menu, "grayScale", new Material((Shader)null));
                Set(menu, "hideShop", Child("Hide", menu.transform));
                Set(menu, "background", Child<Image>("Background", menu.transform));
            });
        }

        private Transform Item(string id)
        {
            return content.Find(id);
        }

        private void Press(string id)
        {
            Item(id).GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void ShopShowsStorePricesAndCoinAmounts()
        {
            CoinMenu shop = Shop("3000Stars", "25000Stars", "Premium");
            Host.Frame();

            Assert.Equal("$0.99", Item("25000Stars").Find("Cost").GetComponent<Text>().text);
            Assert.Equal("25<size=20> </size>000", Item("25000Stars").Find("Name").GetComponent<Text>().text);
            Assert.Equal("$0.99", noAds.transform.Find("Cost").GetComponent<Text>().text);
            Assert.Equal(Saver.GetCurrenetSave().Stars.ToString(), stars.text);
            Assert.False(specialOffer.activeSelf);

            shop.OpenSpecialOffer();
            Assert.True(specialOffer.activeSelf);
        }

        [Fact]
        public void UnpaidCoinsLeaveTheBalanceAndRestoreIsNotOfferedOnAndroid()
        {
            CoinMenu shop = Shop("3000Stars");
            Host.Frame();
            string balance = stars.text;

            Press("3000Stars");
            shop.Restore();

            Assert.Equal(balance, stars.text);
            Assert.Equal(balance, Saver.GetCurrenetSave().Stars.ToString());
            Assert.Contains(Host.Log, l => l.Contains("RestorePurchases FAIL. Not supported on this platform"));
        }

        [Fact]
        public void OwnedLevelsAreSelectedInsteadOfBoughtAgain()
        {
            Shop("Lvl5", "Lvl10", "2x");
            Host.Frame();
            UnityPurchasing.answerPaid = true;

            Press("Lvl5");
            Press("Lvl10");
            Press("2x");
            int purchases = Host.Log.Count(l => l.Contains("ProcessPurchase: PASS"));
            Press("Lvl5");
            Press("2x");

            Assert.Equal(3, purchases);
            Assert.Equal(purchases, Host.Log.Count(l => l.Contains("ProcessPurchase: PASS")));
            Assert.Equal(5, Saver.GetCurrenetSave().startLevel);
            Assert.Equal(Color.green, Item("Lvl5").GetComponent<Image>().color);
            Assert.Equal(Color.white, Item("Lvl10").GetComponent<Image>().color);
            Assert.False(Item("Lvl10").Find("Cost").gameObject.activeSelf);
            Assert.Equal(Color.green, Item("2x").GetComponent<Image>().color);
        }

        [Fact]
        public void NoAdsBoughtShowsAsOwned()
        {
            CoinMenu shop = Shop("3000Stars");
            Host.Frame();
            UnityPurchasing.answerPaid = true;

            shop.BuyNoAds();

            Assert.True(Saver.GetCurrenetSave().noAds);
            Assert.Same(noAdsActive, noAds.sprite);
            Assert.False(noAds.transform.Find("Cost").gameObject.activeSelf);
        }
    }
}
