using System.Collections.Generic;
using System.Linq;
using Io.Ads;
using Io.Assets.Scripts.Helpers;
using Io.Assets.Scripts.UI.DebugPanel;
using Io.Helpers.SaveSystem;
using Io.Player;
using Io.UI;
using Io.UI.DebugPanel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Social
{
    public class DebugPanelTests : GameTest
    {
        private static DebugMain BuildDebug(CharacterPanel panel = null)
        {
            return Build<DebugMain>("DebugPanel", d =>
            {
                d.fakeInAppText = Ui<Text>("FakeInApp");
                d.adsDrop = Ui<Dropdown>("Ads");
                d.charToSet = Ui<Text>("CharToSet");
                d.characterPanel = panel;
            });
        }

        /// <summary>A character panel that has built its cells, each showing its buy button.</summary>
        private static CharacterPanel BuildPanel()
        {
            var panel = new GameObject("CharacterPanel");
            panel.SetActive(false);
            var characterPanel = panel.AddComponent<CharacterPanel>();
            characterPanel.idToCell = new Dictionary<string, CharacterCell>();
            foreach (CharacterDatabase.Character character in CharacterDatabase.Database.characters)
            {
                var cell = new GameObject(character.internalId);
                cell.SetActive(false);
                cell.transform.SetParent(panel.transform, false);
                var characterCell = cell.AddComponent<CharacterCell>();
                foreach (string button in new[] { "buy", "share", "install", "invite", "rate", "tweet" })
                {
                    var go = new GameObject(button);
                    go.transform.SetParent(cell.transform, false);
                    Set(characterCell, button, go);
                }

                Set(characterCell, "background", Ui<Image>("Background", cell.transform));
                characterPanel.idToCell.Add(character.internalId, characterCell);
            }

            return characterPanel;
        }

        [Fact]
        public void DebugButtonsOpenEveryCharacterSetTheCurrentOneAddChipsAndResetTheSave()
        {
            CharacterPanel panel = BuildPanel();
            DebugMain debug = BuildDebug(panel);
            CharacterDatabase.Character[] characters = CharacterDatabase.Database.characters;

            debug.OpenAllInstallChars();
            debug.charToSet.text = "45";
            debug.SetCharacter();
            debug.charToSet.text = "no such id";
            debug.SetCharacter();
            debug.AddTokents();
            debug.AddTokents();

            Assert.Equal(characters.Select(c => c.id), Saver.GetCurrenetSave().openedCharacters);
            Assert.All(panel.idToCell.Values, c => Assert.Equal("Open", Get<object>(c, "state").ToString()));
            Assert.Equal(characters.Single(c => c.internalId == "45").id, Saver.GetCurrenetSave().currentCharacter);
            Assert.Equal(100, Saver.GetCurrenetSave().duelChipps);

            debug.DeleteCloudSave();

            Assert.Equal(0, Saver.GetCurrenetSave().duelChipps);
            Assert.True(Saver.GetCurrenetSave().openedCharacters.Count < characters.Length);
            Assert.True(System.IO.File.Exists(Saver.SavePath));
        }

        [Fact]
        public void FakeInAppGrantsAPurchaseWithoutTheStore()
        {
            Store();
            DebugMain debug = BuildDebug();
            Assert.Equal("Enable fake in-app", debug.fakeInAppText.text);
            int stars = Saver.GetCurrenetSave().Stars;

            debug.FakeInApp();
            InAppPurchasingManager.current.BuyProductId("3000Stars");

            Assert.Equal("Disable fake in-app", debug.fakeInAppText.text);
            Assert.Equal(stars + InAppPurchasingManager.Costs.prices.Single(p => p.id == "3000Stars").cost, Saver.GetCurrenetSave().Stars);
        }

        [Fact]
        public void ADebugRowEditsItsValueByTypingAndByItsButtons()
        {
            int stars = Saver.GetCurrenetSave().Stars;
            var coins = Build<CoinsElement>("Coins", e =>
            {
                e.input = Ui<InputField>("Input");
                e.plusButton = Ui<Button>("Plus");
                e.minusButton = Ui<Button>("Minus");
                Ui<Text>("Caption", e.plusButton.transform);
            });
            Assert.Equal(stars.ToString(), coins.input.text);
            Host.Frame();

            coins.plusButton.onClick.Invoke();
            coins.plusButton.onClick.Invoke();
            coins.minusButton.onClick.Invoke();
            Assert.Equal((stars + 50).ToString(), coins.input.text);
            coins.input.text = "777";
            coins.input.text = "-";

            Assert.Equal(777, Saver.GetCurrenetSave().Stars);
            Assert.Equal("+50", coins.plusButton.GetComponentInChildren<Text>().text);
            var nose = Build<MaxNoseElement>("MaxNose", e =>
            {
                e.input = Ui<InputField>("Input");
                e.plusButton = Ui<Button>("Plus");
                e.minusButton = Ui<Button>("Minus");
            });
            Host.Frame();
            nose.minusButton.onClick.Invoke();
            Assert.Equal(29, GameSettings.Loaded.maxNoseLenght);
        }

        [Fact]
        public void NoseToLevelShowsTheLevelThatGivesATypedWeaponLength()
        {
            var row = Build<NoseToLevel>("NoseToLevel", n =>
            {
                n.noseInput = Ui<InputField>("Nose");
                n.levelInput = Ui<InputField>("Level");
                n.plus = Ui<Button>("Plus");
                n.minus = Ui<Button>("Minus");
            });
            Host.Frame();

            row.noseInput.text = "3";
            Assert.Equal("4", row.levelInput.text);
            row.plus.onClick.Invoke();
            Assert.Equal("6", row.levelInput.text);
            row.noseInput.text = "15";
            Assert.Equal("48", row.levelInput.text);
        }
    }
}
