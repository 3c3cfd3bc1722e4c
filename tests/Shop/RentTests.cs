using System;
using Io.Helpers.SaveSystem;
using Io.Player;
using Io.UI.Rent;
using UnityEngine;
using Xunit;

namespace Game.Tests.Shop
{
    public class RentTests : CharacterShopTest
    {
        private readonly RectTransform endGame;

        public RentTests()
        {
            endGame = Child<RectTransform>("EndGame", canvas);
            RentPrefabs();
            UiPrefab("UIPrefabs/RealCharPref", root => CharCell(root));
            MiniGamePrefabs();
        }

        private RentBanner Banner()
        {
            return endGame.GetComponentInChildren<RentBanner>();
        }

        private string Rent()
        {
            RentPopUp.CreatePanel(endGame, true);
            endGame.GetComponentInChildren<RentPopUp>().Ok();
            Host.Frame();
            return Saver.GetCurrenetSave().rentCharacter.characterId;
        }

        [Fact]
        public void AtTheEndOfTheRentTheBannerGoesAndTheRentIsCleared()
        {
            Rent();
            var save = Saver.GetCurrenetSave();
            save.rentCharacter.endRentTime = DateTime.UtcNow.AddSeconds(-1).Ticks;

            Host.Frame();

            Assert.Null(Banner());
            Assert.True(endGame.Find("MiniGameBanner(Clone)").gameObject.activeSelf);
            Assert.False(save.CheckRent());
            Assert.Null(save.rentCharacter);
            Assert.False(save.isRentCharacterExist);
        }

        [Fact]
        public void RentedCharacterIsCurrentInTheShopUntilAnOwnOneIsChosen()
        {
            string rented = Rent();
            string internalId = CharacterDatabase.Database.idToChar[rented].internalId;

            OpenShop();
            Assert.True(Saver.GetCurrenetSave().isRentCharacterExist);
            Assert.True(Green(Background(CellOf(internalId))));
            Assert.Equal(Color.white, Background(CellOf("0")));

            CellOf("1").OnCharacterSelect();

            var save = Saver.GetCurrenetSave();
            Assert.Null(save.rentCharacter);
            Assert.False(save.isRentCharacterExist);
            Assert.Equal(Color.white, Background(CellOf(internalId)));
            Assert.True(Part(CellOf(internalId), "buy").activeSelf);
        }
    }
}
