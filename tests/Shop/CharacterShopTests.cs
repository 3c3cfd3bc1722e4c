using Io.Ads;
using Io.Helpers.SaveSystem;
using Io.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.Shop
{
    public class CharacterShopTests : CharacterShopTest
    {
        [Fact]
        public void ShopListsTheCharactersWithTheCurrentOneCentred()
        {
            Saver.GetCurrenetSave().currentCharacter = IdOf("1");

            OpenShop();

            Assert.True(CharacterPanel.IsInit);
            Assert.True(Green(Background(CellOf("1"))));
            Assert.Equal(Color.white, Background(CellOf("0")));
            Assert.False(Part(CellOf("0"), "buy").activeSelf);
            Assert.True(Part(CellOf("3"), "buy").activeSelf);
            Assert.True(Part(CellOf("4"), "share").activeSelf);
            Assert.Equal(-CellWidth + ViewWidth / 2f, list.anchoredPosition.x);
            Assert.Equal(Saver.GetCurrenetSave().Stars.ToString(), stars.text);
        }

        [Fact]
        public void InviteRateDisabledAndHiddenCharactersAreNotShown()
        {
            OpenShop();

            // Invite, rate (a new player), disabled by the settings, hidden by the save.
            foreach (string hidden in new[] { "9", "10", "46", "5", "86" })
            {
                Assert.False(CellOf(hidden).gameObject.activeSelf, hidden);
            }

            Assert.True(CellOf("8").gameObject.activeSelf);
        }

        [Fact]
        public void RateCharacterShowsToAPlayerOfADayAndAHundredRounds()
        {
            var save = Saver.GetCurrenetSave();
            save.startGame = System.DateTime.UtcNow.AddDays(-2).Ticks;
            save.endGameSave.count = 100;

            OpenShop();

            Assert.True(CellOf("10").gameObject.activeSelf);
        }

        [Fact]
        public void OpeningTheShopUnlocksTheCharacterOfAnInstalledApp()
        {
            InstalledPackages("com.example.partnergame");

            OpenShop();

            Assert.Contains(IdOf("11"), Saver.GetCurrenetSave().openedCharacters);
            Assert.Equal(int.MinValue, Saver.GetCurrenetSave().noVisitShop);
        }

        [Fact]
        public void PremiumBoughtWithTheShopOpenTakesTheLocksOffItsCells()
        {
            InAppPurchasingManager store = Store();
            OpenShop();
            Assert.True(Part(CellOf("3"), "buy").activeSelf);

            UnityPurchasing.answerPaid = true;
            store.BuyProductId("Premium");

            Assert.False(Part(CellOf("3"), "buy").activeSelf);
            Assert.False(Part(CellOf("4"), "share").activeSelf);
            Assert.Contains(IdOf("3"), Saver.GetCurrenetSave().openedCharacters);
        }

        [Fact]
        public void ClosingGoesBackWhereTheShopWasOpenedFrom()
        {
            OpenShop();

            panel.OnClose();
            Assert.True(menu.activeSelf);
            Assert.False(panel.gameObject.activeSelf);

            UILayout.SetLayoutActive(UILayout.Layout.CharacterShop, true);
            panel.OnOpen(true);
            panel.OnClose();
            Assert.True(modes.activeSelf);
            Assert.False(panel.gameObject.activeSelf);
        }

        [Fact]
        public void ArrowsScrollOneCellAtATimeExceptWhileADetailIsOpen()
        {
            OpenShop();
            // Steps over every cell but the disabled and hidden ones (invite and rate too).
            int steps = panel.idToCell.Count - 11;

            panel.OnRight();
            panel.OnRight();
            Assert.Equal(2f / steps, scroll.horizontalNormalizedPosition, 5);
            panel.OnLeft();
            panel.OnLeft();
            panel.OnLeft();
            Assert.Equal(0f, scroll.horizontalNormalizedPosition);

            OpenDetail(CellOf("3"));
            panel.OnRight();
            panel.OnClose();
            Assert.Equal(0f, scroll.horizontalNormalizedPosition);
            Assert.True(panel.gameObject.activeSelf);
        }
    }
}
