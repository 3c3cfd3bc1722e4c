using System.Linq;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.Location.Arenas;
using Io.Player;
using Io.Player.Bot;
using Io.SpinerGame;
using Io.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Matches
{
    public class DuelLobbyTests : MatchTest
    {
        private SpinnerGameController lobby;
        private SpinGame wheel;
        private Text chips;

        private void LobbyScene()
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            Transform canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
            chips = Ui<Text>("Chips", canvas);
            wheel = Build<SpinGame>("Wheel", spin =>
            {
                spin.circleTransform = Child<Transform>("Circle", spin.transform);
                spin.arrowTransform = Child<Transform>("Arrow", spin.transform);
                spin.cells = Enumerable.Range(0, 8).Select(i => Build<RealCharacterCell>("Cell" + i, cell =>
                {
                    cell.headRenderer = Child<SpriteRenderer>("Head", cell.transform);
                    Set(cell, "tails", Enumerable.Range(0, 6).Select(t => Child<SpriteRenderer>("Tail" + t, cell.transform)).ToArray());
                    Set(cell, "staticWeaponMaterial", material);
                    Set(cell, "playerProperties", playerProperties);
                }, spin.circleTransform)).ToArray();
            });
            lobby = Build<SpinnerGameController>("Lobby", controller =>
            {
                Set(controller, "background", Child<SpriteRenderer>("Background", controller.transform));
                Set(controller, "backgroundToFade", Child<SpriteRenderer>("Fade", controller.transform));
                foreach (SpriteRenderer background in controller.GetComponentsInChildren<SpriteRenderer>(true))
                {
                    background.sprite = Resources.Load<Sprite>("Backgrounds/Duel");
                }

                Set(controller, "spinGame", wheel);
                Set(controller, "vs", new GameObject("Vs"));
                Set(controller, "arrow", Child<Transform>("Arrow", controller.transform));
                Set(controller, "arrowLimit", Child<Transform>("ArrowLimit", controller.transform));
                Set(controller, "selfCell", Person(canvas, "Self"));
                Set(controller, "enemieCell", Person(canvas, "Enemy"));
                Set(controller, "respinButtons", new[] { new GameObject("Respin") });
                Set(controller, "progressBarMat", material);
                Set(controller, "progressBarGo", new GameObject("Progress"));
                Set(controller, "chippsCount", chips);
                Set(controller, "uiCanvas", canvas.gameObject.AddComponent<CanvasScaler>());
                Set(controller, "spinCost", Child<TextMesh>("SpinCost", controller.transform));
                Set(controller, "loading", new GameObject("Searching"));
            });
        }

        private object Person(Transform canvas, string name)
        {
            RectTransform self = Ui<RectTransform>(name, canvas);
            object cell = System.Activator.CreateInstance(typeof(SpinnerGameController).GetNestedType("PersonCell", System.Reflection.BindingFlags.NonPublic));
            Set(cell, "self", self);
            foreach (string text in new[] { "name", "kills", "death", "rank" })
            {
                Set(cell, text, Ui<Text>(text, self));
            }

            Set(cell, "spinner", new GameObject("Spinner"));
            Set(cell, "unknown", new GameObject("Unknown"));
            NewCharacterCell character = CharCell(Ui<RectTransform>("Character", self).gameObject);
            character.gameObject.SetActive(false);
            Set(cell, "charCell", character);
            return cell;
        }

        private string Picked
        {
            get { return Get<string>(lobby, "selfId"); }
        }

        [Fact]
        public void WheelPicksThePlayersFishAndTheDuelStartsWithBothPicks()
        {
            Saver.GetCurrenetSave().duelChipps = 100;
            Host.SceneSetups["DuelArena"] = () =>
            {
                ArenaScene<DuelArena>();
                ModePanel<Io.UI.EndGame.DuelEndGame>();
            };
            Load("DuelSelect", LobbyScene);
            Assert.Equal(GameSettings.Loaded.duelSpinCost.ToString(), GameObject.Find("SpinCost").GetComponent<TextMesh>().text);

            Assert.True(Host.RunUntil(() => Picked != null, 2000));
            Assert.Contains(Picked, GameSettings.Loaded.duelCharacters);
            Assert.Equal(Picked, Get<RealCharacterCell>(wheel, "scaledCell").id);
            string opponent = GameObject.Find("Enemy").transform.Find("name").GetComponent<Text>().text;
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "DuelArena", 2000));

            RunUntilMatchStarts();
            BotController bot = Bots.Single();
            Assert.Equal(opponent, bot.PlayerInfo.name);
            Assert.Equal(CharacterDatabase.Database.internalIdToChar[Get<string>(lobby, "enemieId")].id, bot.PlayerInfo.characterId);
            Assert.Equal(CharacterDatabase.Database.internalIdToChar[Picked].id, Local.PlayerInfo.characterId);
            Assert.Equal(100, Saver.GetCurrenetSave().duelChipps);
            AssertNoErrors();
        }

        [Fact]
        public void RespinCostsChipsOnlyWhileTheyLast()
        {
            Saver.GetCurrenetSave().duelChipps = 60;
            Load("DuelSelect", LobbyScene);
            Assert.True(Host.RunUntil(() => Picked != null, 2000));
            // Not while the picked fish grows.
            lobby.Respin();
            Assert.Equal(60, Saver.GetCurrenetSave().duelChipps);
            Assert.True(Host.RunUntil(() => wheel.IsFree, 100));

            lobby.Respin();
            Assert.Equal(10, Saver.GetCurrenetSave().duelChipps);
            Assert.Equal("10", chips.text);
            Assert.True(Host.RunUntil(() => !wheel.IsFree, 100));
            Assert.True(Host.RunUntil(() => wheel.IsFree, 1000));

            lobby.Respin();
            Assert.Equal(10, Saver.GetCurrenetSave().duelChipps);
            lobby.AddChipps();
            Assert.Equal("210", chips.text);

            // A drag on the wheel spins it as well, for nothing.
            wheel.StartSpinOnDrag(null);
            Assert.True(Host.RunUntil(() => !wheel.IsFree, 100));
            Assert.Equal(210, Saver.GetCurrenetSave().duelChipps);
            AssertNoErrors();
        }

        [Fact]
        public void ASecondSpinWhileThePickedFishShrinksIsIgnored()
        {
            Load("DuelSelect", LobbyScene);
            Assert.True(Host.RunUntil(() => Picked != null, 2000));
            Transform picked = Get<RealCharacterCell>(wheel, "scaledCell").transform;
            Host.RunFor(0.6f);

            wheel.StartSpin();
            Host.Frame();
            wheel.StartSpinOnDrag(null);
            Host.RunFor(1f);

            Assert.Equal(1f, picked.localScale.x, 4);
        }
    }
}
