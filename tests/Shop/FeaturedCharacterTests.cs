using System;
using Io.Helpers.SaveSystem;
using Io.UI.CharacterUnlock;
using UnityEngine;
using Xunit;

namespace Game.Tests.Shop
{
    public class FeaturedCharacterTests : CharacterShopTest
    {
        private const string Rabbit = "db77e9a3-a717-4d22-8962-71e26269aba1";

        public FeaturedCharacterTests()
        {
            FeaturedBannerPrefab();
            var save = Saver.GetCurrenetSave();
            save.isNeedToShowBestChar = true;
            save.bestCharNextTime = DateTime.UtcNow.AddMinutes(-1).Ticks;
        }

        private CharacterUnlockPanel Banner()
        {
            return menu.GetComponentInChildren<CharacterUnlockPanel>();
        }

        [Fact]
        public void TappingTheBannerOpensTheShopOnTheFeaturedCharacter()
        {
            OpenShop();
            panel.OnClose();

            CharacterUnlockPanel.Show(menu.transform, true);
            Assert.True(Banner().GetComponent<Animation>().IsPlaying("Open2"));
            Assert.Equal(1, Saver.GetCurrenetSave().bestCharViewTime);
            Banner().OnPointerDown(null);
            Host.RunFor(0.6f);

            Assert.False(Saver.GetCurrenetSave().isNeedToShowBestChar);
            Assert.False(menu.activeSelf);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(-CellOf("86").GetComponent<RectTransform>().anchoredPosition.x + ViewWidth / 2f, list.anchoredPosition.x);
            Assert.Null(Banner());
        }

        [Fact]
        public void BannerShowsOnlyOnAFirstStartAndAtMostTwice()
        {
            menu.SetActive(true);
            CharacterUnlockPanel.Show(menu.transform, false);
            Assert.Null(Banner());

            CharacterUnlockPanel.Show(menu.transform, true);
            Banner().Close();
            Host.Frame();
            var save = Saver.GetCurrenetSave();
            Assert.InRange(new DateTime(save.bestCharNextTime) - DateTime.UtcNow, TimeSpan.FromHours(29.9), TimeSpan.FromHours(30));
            CharacterUnlockPanel.Show(menu.transform, true);
            Assert.Null(Banner());

            save.bestCharNextTime = 0;
            CharacterUnlockPanel.Show(menu.transform, true);
            Banner().Close();
            Host.Frame();
            save.bestCharNextTime = 0;
            CharacterUnlockPanel.Show(menu.transform, true);
            Assert.Null(Banner());
            Assert.False(save.isNeedToShowBestChar);
        }

        [Fact]
        public void NoBannerOnceTheFeaturedCharacterIsOwned()
        {
            menu.SetActive(true);
            Saver.GetCurrenetSave().openedCharacters.Add(Rabbit);

            CharacterUnlockPanel.Show(menu.transform, true);

            Assert.Null(Banner());
        }

        [Fact]
        public void BuyingAnExpensiveCharacterBringsTheBannerBackTomorrow()
        {
            var save = Saver.GetCurrenetSave();
            save.isNeedToShowBestChar = false;
            save.Stars = 20000;
            OpenShop();

            OpenDetail(CellOf("85"));
            CellOf("85").OnRealBuyButton();

            Assert.True(save.isNeedToShowBestChar);
            Assert.InRange(new DateTime(save.bestCharNextTime) - DateTime.UtcNow, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
            Assert.Empty(save.hideChar);
        }
    }
}
