using System;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Shop
{
    public class SelectCharacterTests : CharacterShopTest
    {
        private static void Unlocked(string internalId)
        {
            var save = Saver.GetCurrenetSave();
            Assert.Contains(IdOf(internalId), save.openedCharacters);
            Assert.Equal(IdOf(internalId), save.currentCharacter);
        }

        [Fact]
        public void TappingAnOwnedCharacterMakesItCurrent()
        {
            OpenShop();

            CellOf("1").OnCharacterSelect();

            Assert.True(Green(Background(CellOf("1"))));
            Assert.Equal(Color.white, Background(CellOf("0")));
            Assert.Equal(IdOf("1"), Written(s => s.currentCharacter == IdOf("1")).currentCharacter);
        }

        [Fact]
        public void CoinsBuyALockedCharacter()
        {
            Saver.GetCurrenetSave().Stars = 700;
            OpenShop();
            var cell = CellOf("3");

            cell.OnCharacterSelect();
            Assert.Equal("Unlock this character for 500 coins", Get<Text>(cell, "detailText").text);
            Assert.Same(holder, cell.rectTransform.parent);
            Assert.False(scroll.enabled);
            cell.OnRealBuyButton();
            Assert.Equal(700, Saver.GetCurrenetSave().Stars);

            cell.rectTransform.Find("Events").GetComponent<CharacterCellProxy>().OnOpenAnimationEnd();
            cell.OnRealBuyButton();
            CloseAnimation(cell);

            Unlocked("3");
            Assert.Equal(200, Saver.GetCurrenetSave().Stars);
            Assert.Equal("200", stars.text);
            Assert.True(Green(Background(cell)));
            Assert.Same(cell.transform, cell.rectTransform.parent);
            Assert.True(scroll.enabled);
            Assert.False(CharacterCell.isSelectCell);
        }

        [Fact]
        public void TooFewCoinsLeaveTheCharacterLocked()
        {
            Saver.GetCurrenetSave().Stars = 499;
            OpenShop();
            var cell = CellOf("3");

            OpenDetail(cell);
            cell.OnRealBuyButton();
            Host.Frames(5);

            Assert.DoesNotContain(IdOf("3"), Saver.GetCurrenetSave().openedCharacters);
            Assert.Equal(499, Saver.GetCurrenetSave().Stars);
            Assert.NotEqual(Color.white, Part(cell, "realBuyButton").GetComponent<Image>().color);
            Host.RunFor(0.5f);
            Assert.Equal(Color.white, Part(cell, "realBuyButton").GetComponent<Image>().color);
        }

        [Fact]
        public void SharingOnFacebookUnlocksACharacter()
        {
            OpenShop();

            OpenDetail(CellOf("4"));
            CellOf("4").OnRealShareButton();

            Unlocked("4");
        }

        [Fact]
        public void InstallingTheOtherGameUnlocksACharacterOnReturn()
        {
            OpenShop();
            var cell = CellOf("11");

            OpenDetail(cell);
            cell.OnRealInstallButton();
            Assert.Contains("market://details?id=com.example.partnergame", Application.OpenedUrls);
            Assert.DoesNotContain(IdOf("11"), Saver.GetCurrenetSave().openedCharacters);

            InstalledPackages("com.example.partnergame");
            Host.SetFocus(true);

            Unlocked("11");
        }

        [Fact]
        public void RatingTheGameUnlocksACharacter()
        {
            var save = Saver.GetCurrenetSave();
            save.startGame = DateTime.UtcNow.AddDays(-2).Ticks;
            save.endGameSave.count = 100;
            GameSettings.Loaded.rateSettings.timeOut = 0;
            RatePanelPrefab();
            OpenShop();
            var cell = CellOf("10");

            OpenDetail(cell);
            cell.OnRealRateButton();
            Assert.Contains(GameSettings.Loaded.rateSettings.url, Application.OpenedUrls);
            Host.Frame();
            Host.SetFocus(true);

            Unlocked("10");
            Assert.True(save.rate);
        }

        [Fact]
        public void APlayerWhoRatedBeforeUnlocksTheRateCharacter()
        {
            Saver.GetCurrenetSave().rate = true;
            OpenShop();

            OpenDetail(CellOf("10"));
            CellOf("10").OnRealRateButton();

            Unlocked("10");
        }

        [Fact]
        public void TweetingUnlocksACharacterForGood()
        {
            LoadingOverlay();
            OpenShop();

            OpenDetail(CellOf("8"));
            CellOf("8").OnRealTweetButton();
            CloseAnimation(CellOf("8"));
            CellOf("0").OnCharacterSelect();

            Assert.Contains(IdOf("8"), Saver.GetCurrenetSave().openedCharacters);
            Assert.Equal(Color.white, Background(CellOf("8")));
            Assert.False(Part(CellOf("8"), "tweet").activeSelf);
        }
    }
}
