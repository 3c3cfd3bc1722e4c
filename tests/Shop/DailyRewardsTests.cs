using System;
using System.Linq;
using System.Text.RegularExpressions;
using Io.Ads;
using Io.DailyRewards;
using Io.DailyRewards.Data;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Player;
using Io.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Shop
{
    public class DailyRewardsTests : ShopTest
    {
        private DailyRewardPanel panel;
        private RectTransform content;

        /// <summary>The main scene ("Main") with its daily-reward panel, and the time known from the network.</summary>
        private void MainScene()
        {
            Host.SceneSetups["Main"] = () =>
            {
                RectTransform canvas = Canvas();
                panel = Build<DailyRewardPanel>("DaylyReward", p =>
                {
                    p.gameObject.AddComponent<RectTransform>();
                    var scroll = Child<ScrollRect>("Scroll", p.transform);
                    ((RectTransform)scroll.transform).sizeDelta = new Vector2(800f, 300f);
                    content = Child<RectTransform>("Content", Child("Viewport", scroll.transform).transform);
                    content.sizeDelta = new Vector2(6000f, 300f);
                    content.gameObject.AddComponent<HorizontalLayoutGroup>();
                    Set(p, "scrollRect", scroll);
                    Set(p, "contentPanel", content);
                    Set(p, "cell", CellPrefab());
                }, canvas);
            };
            SceneManager.LoadScene(1);
            Host.Frames(2);
            RealDateTime.InitTime();
            Assert.True(Host.RunUntil(() => RealDateTime.isInitialized, 100000));
        }

        private static GameObject CellPrefab()
        {
            GameObject prefab = Prefab("DailyCell");
            prefab.AddComponent<Animation>();
            var cell = prefab.AddComponent<DailyRewardCell>();
            Set(cell, "dayText", Child<Text>("Day", prefab.transform));
            Set(cell, "lockBanner", Child("LockBanner", prefab.transform));
            Set(cell, "tomorrowObj", Child<Text>("Tomorrow", prefab.transform));
            Set(cell, "lockObj", Child("Lock", prefab.transform));
            GameObject coins = Child("Coins", prefab.transform);
            coins.SetActive(false);
            var count = Child<FontFromTexture>("Count", coins.transform);
            Set(count, "textSprites", Enumerable.Range(0, 10).Select(Digit).ToArray());
            Set(cell, "coinsRevard", coins);
            Set(cell, "coinsCount", count);
            GameObject character = Child("Character", prefab.transform);
            character.SetActive(false);
            Set(cell, "charRevard", character);
            Set(cell, "charCell", CharCell(Child("Character", character.transform)));
            Set(cell, "closeButton", Child<Button>("Close", prefab.transform));
            Set(cell, "particles", Child("Particles", prefab.transform));
            Set(cell, "blow", Child("Blow", prefab.transform));
            return Host.RegisterPrefab("Shop/DailyCell", prefab);
        }

        private static Sprite Digit(int digit)
        {
            Sprite sprite = Sprite.Create(null, new Rect(0f, 0f, 10f, 20f), new Vector2(0.5f, 0.5f), 100f);
            sprite.name = digit.ToString();
            return sprite;
        }

        private DailyRewardCell Day(int day)
        {
            return panel.GetComponentsInChildren<DailyRewardCell>().Single(c => Get<Text>(c, "dayText").text == "Day " + day);
        }

        /// <summary>The rewards of a cycle whose first days are claimed, the last claim that many hours ago.</summary>
        private static Save ClaimedDays(int days, double hoursAgo)
        {
            var save = Saver.GetCurrenetSave();
            DailyRewardGenerator.GenereteRewards(save);
            for (int i = 0; i < days; i++)
            {
                save.rewards[i].recived = true;
            }

            save.lastInGameTimeDaily = DateTime.UtcNow.AddHours(-hoursAgo).Ticks;
            save.delayInGameOverToShowDailyInMenu = -100;
            return save;
        }

        [Fact]
        public void FirstRewardIsClaimedFromTheButtonOnceTheTimeIsKnown()
        {
            MainScene();
            var save = Saver.GetCurrenetSave();
            int stars = save.Stars;
            Assert.False(DaylyRewardsController.OnRealTimeWasFound());
            Assert.Equal(CharacterDatabase.Database.internalIdToChar["67"].id, save.rewards[2].revard);

            panel.ShowWithoutCheck();
            Host.Frames(3);

            Assert.Equal(stars + 300, save.Stars);
            Assert.True(save.rewards[0].recived);
            Assert.Equal("300", Get<FontFromTexture>(Day(1), "coinsCount").Text);
            Host.RunFor(2.2f);
            Assert.False(DailyRewardCell.IsAnimNow);
            Assert.Matches(new Regex("^23:59:5[0-9]$"), Get<Text>(Day(2), "tomorrowObj").text);

            Get<Button>(Day(1), "closeButton").onClick.Invoke();
            Assert.False(panel.gameObject.activeSelf);
            Assert.True(Written(s => s.rewards != null && s.rewards[0].recived).lastInGameTimeDaily > 0);
        }

        [Fact]
        public void NextRewardOpensByItselfOnlyADayAfterTheLastClaim()
        {
            MainScene();
            var save = ClaimedDays(1, 23);
            int stars = save.Stars;

            Assert.True(DaylyRewardsController.OnRealTimeWasFound());
            Host.Frames(3);
            Assert.False(panel.gameObject.activeSelf);

            save.lastInGameTimeDaily = DateTime.UtcNow.AddHours(-25).Ticks;
            DaylyRewardsController.OnRealTimeWasFound();
            Host.Frames(3);

            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(stars + 1500, save.Stars);
            Assert.True(save.rewards[1].recived);
            Assert.False(save.rewards[2].recived);
        }

        [Fact]
        public void OpeningByItselfAfterTheButtonBuildsNoSecondRow()
        {
            MainScene();
            var save = ClaimedDays(1, 23);
            panel.ShowWithoutCheck();
            Host.Frames(40);
            int cells = panel.GetComponentsInChildren<DailyRewardCell>().Length;
            panel.Close();

            save.lastInGameTimeDaily = DateTime.UtcNow.AddHours(-25).Ticks;
            DaylyRewardsController.OnRealTimeWasFound();
            Host.Frames(40);

            Assert.Equal(cells, panel.GetComponentsInChildren<DailyRewardCell>().Length);
            Assert.True(save.rewards[1].recived);
        }

        [Fact]
        public void CharacterDayGivesTheCharacterToPlay()
        {
            MainScene();
            var save = ClaimedDays(2, 25);
            string character = save.rewards[2].revard;

            DaylyRewardsController.OnRealTimeWasFound();
            Host.RunFor(2.2f);
            Get<Button>(Day(3), "closeButton").onClick.Invoke();

            Assert.Contains(character, save.openedCharacters);
            Assert.Equal(character, save.currentCharacter);
        }

        [Fact]
        public void CharacterOwnedMeanwhileTurnsIntoCoins()
        {
            var save = ClaimedDays(2, 1);
            save.openedCharacters.Add(save.rewards[2].revard);

            DaylyRewardsController.OnRealTimeWasFound();

            Assert.Equal(DailyRewardType.Coins, save.rewards[2].type);
            Assert.Equal("1500", save.rewards[2].revard);
        }

        [Fact]
        public void AllDaysClaimedStartsTheNextCycle()
        {
            var save = ClaimedDays(30, 1);

            DaylyRewardsController.OnRealTimeWasFound();

            Assert.Equal(1, save.daylyCicle);
            Assert.Equal(30, save.rewards.Length);
            Assert.DoesNotContain(save.rewards, r => r.recived);
        }
    }
}
