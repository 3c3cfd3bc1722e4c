using System;
using System.Linq;
using Io.Ads.Packages;
using Io.DailyRewards;
using Io.Location;
using Io.Location.Arenas;
using Io.Player;
using Io.UI;
using Io.UI.CoinShop;
using Io.UI.Rent;
using UnityEngine;
using Xunit;

namespace Game.Tests.EndGame
{
    public class PostRoundPopUpsTests : EndGameTest
    {
        private void Death()
        {
            ShowEnd(Life(3, 10, 60, "Bob", ("Ann", 1)), () => { });
        }

        private static T Shown<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().SingleOrDefault();
        }

        [Fact]
        public void OrdinaryRoundShowsOnlyTheBonusGameBanner()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);

            Death();

            Assert.Same(Panel.transform, Shown<MiniGameBanner>().transform.parent);
            Assert.Null(Shown<RatePanel>());
            Assert.Null(Shown<RentPopUp>());
            Assert.Equal(4, save.delayInGameOverToShowDailyInMenu);
        }

        [Fact]
        public void DueDailyRewardTakesTheRoundsOneSlot()
        {
            UiPrefab("UIPrefabs/DaylyReward", root => root.AddComponent<DailyRewardPanel>());
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            save.delayInGameOverToShowDailyInMenu = 1;
            save.rateTimeOut = -1;

            Death();

            Assert.Equal(-100, save.delayInGameOverToShowDailyInMenu);
            var daily = GetStatic<DailyRewardPanel>(typeof(DailyRewardPanel), "currentPanel");
            Assert.Same(canvas.transform, daily.transform.parent);
            Assert.False(daily.gameObject.activeSelf);
            Assert.Null(Shown<RatePanel>());
            Assert.Null(Shown<MiniGameBanner>());
            AssertNoException();
        }

        [Fact]
        public void DueRatePromptOpensInsteadOfTheBanner()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            save.rateTimeOut = -1;

            Death();

            Assert.True(Get<GameObject>(Shown<RatePanel>(), "targetGameObject").activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("RateUs"));
            Assert.Null(Shown<MiniGameBanner>());
        }

        [Fact]
        public void RentOfferLendsALockedCharacterAndItsBannerFollows()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            save.showNextRent = 0;

            Death();

            Assert.Equal(1, save.rentShowTime);
            Assert.InRange(new DateTime(save.showNextRent), DateTime.UtcNow.AddDays(2).AddMinutes(-1), DateTime.UtcNow.AddDays(2));
            RentPopUp offer = Shown<RentPopUp>();
            string id = Get<NewCharacterCell>(offer, "characterCell").id;
            CharacterDatabase.Character character = CharacterDatabase.Database.characters.Single(c => c.id == id);
            Assert.Equal(CharacterDatabase.BuyMode.Stars, character.buyMode);
            Assert.DoesNotContain(id, save.openedCharacters);
            Assert.Null(Shown<MiniGameBanner>());

            offer.Ok();
            Host.Frame();

            Assert.True(save.isRentCharacterExist);
            Assert.Equal(id, save.rentCharacter.characterId);
            Assert.InRange(new DateTime(save.rentCharacter.endRentTime), DateTime.UtcNow.AddMinutes(29), DateTime.UtcNow.AddMinutes(30));
            Assert.Matches("^(30:00|29:5[0-9])$", TextOf(Shown<RentBanner>(), "timer"));
            Assert.Null(Shown<RentPopUp>());

            Death();
            Assert.NotNull(Shown<RentBanner>());
            Assert.Null(Shown<MiniGameBanner>());
            AssertNoException();
        }

        [Fact]
        public void TenLostRoundsOnAHighArenaOfferTheRentHelper()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[4]);
            save.SetCurrentLostTime(4, 9);

            Death();

            Assert.Equal(0, save.GetCurrentLostTime(4));
            Assert.InRange(new DateTime(save.lastShowRentHelper), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);

            // Declined: no rent, and the bonus-game banner takes the slot.
            Shown<RentPopUp>().Close();
            Host.Frame();
            Assert.Null(Shown<RentPopUp>());
            Assert.False(save.isRentCharacterExist);
            Assert.NotNull(Shown<MiniGameBanner>());
        }

        [Fact]
        public void DuePackOfferShowsTheFirstUnseenPackOnce()
        {
            OfferShopPrefab();
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            save.nextShowPack = 0;

            Death();

            SpecialOfferPanel offer = Shown<SpecialOfferPanel>();
            Assert.Equal("Warrior pack", TextOf(offer, "offerName"));
            Assert.Equal("$0.99", TextOf(offer, "newPrice"));
            string warrior = PackCollector.AllPacks[1].inAppId;
            Assert.Equal(new[] { warrior }, save.lastShownPacks);
            Assert.Contains(warrior, save.openPacks);
            Assert.InRange(new DateTime(save.nextShowPack), DateTime.UtcNow.AddDays(PackCollector.DeleyToShowEachPack).AddMinutes(-1), DateTime.UtcNow.AddDays(PackCollector.DeleyToShowEachPack));
            Assert.Null(Shown<MiniGameBanner>());

            offer.Close();
            Host.Frame();
            Assert.Null(Shown<SpecialOfferPanel>());
            Assert.NotNull(Shown<MiniGameBanner>());
            AssertNoException();
        }

        [Fact]
        public void LastUnseenPackRestartsTheCycleWithALongerGap()
        {
            OfferShopPrefab();
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            save.nextShowPack = 0;
            save.lastShownPacks.AddRange(PackCollector.AllPacks.Where(p => !p.openByDef && p.name != "VIP pack").Select(p => p.inAppId));

            Death();

            Assert.Equal("VIP pack", TextOf(Shown<SpecialOfferPanel>(), "offerName"));
            Assert.Empty(save.lastShownPacks);
            Assert.Equal(2, save.currentDelay);
            Assert.InRange(new DateTime(save.nextShowPack), DateTime.UtcNow.AddDays(5).AddMinutes(-1), DateTime.UtcNow.AddDays(5));
        }
    }
}
