using System.Linq;
using Assets.Scripts.CrossPlatformInput;
using Io.Assets.Scripts.Location.Arenas;
using Io.Assets.Scripts.UI.Tutorial;
using Io.CrossPlatformInput;
using Io.Helpers.SaveSystem;
using Io.Location.Arenas;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Matches
{
    public class TutorialTests : MatchTest
    {
        private TutorialArena tutorial;
        private Joystick joystick;
        private InputButton sprint;

        private void TutorialScene()
        {
            tutorial = ArenaScene<TutorialArena>(arena =>
            {
                Transform canvas = GameObject.Find("Canvas").transform;
                arena.sprintButton = GameObject.Find("Shift");
                sprint = arena.sprintButton.AddComponent<InputButton>();
                Set(sprint, "buttonName", "Sprint");
                arena.joyStickRotation = new[] { new GameObject("StickHint") };
                arena.sprintRotation = new GameObject("SprintHint");
                arena.goalText = Ui<Text>("Goal", canvas);
                joystick = Build<Joystick>("Joystick", stick =>
                {
                    stick.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(230, 230);
                    Ui<Image>("Button", stick.transform);
                }, canvas);
            });
        }

        private void Swing(float x)
        {
            Host.OnNextUpdate(() => joystick.OnDrag(new PointerEventData(null) { position = new Vector2(x, 0) }));
            Host.Frame();
        }

        private void MoveAndSprint()
        {
            RunUntilMatchStarts();
            foreach (float x in new[] { 100f, -100f, 100f, -100f, 100f })
            {
                Swing(x);
            }

            Assert.True(tutorial.sprintButton.activeSelf);
            Assert.False(tutorial.joyStickRotation[0].activeSelf);
            Host.OnNextUpdate(() => sprint.OnPointerDown(null));
            Host.Frame();
            Assert.False(tutorial.sprintRotation.activeSelf);
            Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<EnemyTutorial>().Length == 4, 100));
        }

        [Fact]
        public void MovingSprintingAndFourKillsFinishTheTutorialAndOpenTheChosenArena()
        {
            Saver.GetCurrenetSave().tutorialNeed = true;
            Host.SceneSetups["Tutorial"] = TutorialScene;
            Load("SimpleArena", () => ArenaScene<SimpleArena>());
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Tutorial", 10));
            Assert.Equal(System.Guid.Empty.ToString(), Host.RunUntil(() => Local != null, 50) ? Local.PlayerInfo.characterId : null);
            MoveAndSprint();
            RunUntilMortal();

            foreach (EnemyTutorial enemy in Object.FindObjectsOfType<EnemyTutorial>())
            {
                Host.SendMessage(enemy.gameObject, "OnTriggerEnter2D", Local.HeadTransform.GetComponent<Collider2D>());
            }

            Assert.Equal(4, Local.Score);
            Assert.False(Saver.GetCurrenetSave().tutorialNeed);
            Host.Frames(5);
            Assert.Equal("SimpleArena", SceneManager.GetActiveScene().name);
            RunUntilMatchStarts();
            AssertNoErrors();
        }

        [Fact]
        public void HoldingTheStickWithALittleMovementAlsoPassesTheMoveStep()
        {
            Load("Tutorial", TutorialScene);
            RunUntilMatchStarts();

            tutorial.OnHoldStart();
            Swing(60f);
            Host.RunFor(1.5f);
            Assert.False(tutorial.sprintButton.activeSelf);
            Host.RunFor(1f);
            Assert.True(tutorial.sprintButton.activeSelf);
        }

        [Fact]
        public void EnemyWeaponKillsThePlayerWhoRetriesAtOnce()
        {
            Load("Tutorial", TutorialScene);
            MoveAndSprint();
            RunUntilMortal();
            GameObject goal = tutorial.goalText.gameObject;

            EnemyWeaponTutorial weapon = Object.FindObjectsOfType<EnemyWeaponTutorial>().First();
            Host.SendMessage(weapon.gameObject, "OnTriggerEnter2D", Local.HeadTransform.GetComponent<Collider2D>());

            Assert.False(Local.isDead);
            Assert.True(Local.IsImmortal);
            Assert.True(goal.activeSelf);
            AssertNoErrors();
        }

        [Fact]
        public void SkippingTheTutorialMarksItDoneAndGoesToTheMenu()
        {
            Saver.GetCurrenetSave().tutorialNeed = true;
            Load("Tutorial", TutorialScene);
            RunUntilMatchStarts();

            tutorial.Close();
            Assert.False(Saver.GetCurrenetSave().tutorialNeed);
            Host.Frames(5);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            AssertNoErrors();
        }
    }
}
