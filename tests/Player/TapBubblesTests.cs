using System.Linq;
using Io.Props;
using Io.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Player
{
    public class TapBubblesTests : PlayerTest
    {
        private UIMiniGame ui;

        /// <summary>The mini-game scene: camera, score panel, and the bubble spawner with three kinds (the loading overlay is the kit's).</summary>
        private BubbleMiniGameController Scene()
        {
            BuildCamera();
            var root = new GameObject("bubbleMiniGame");
            root.SetActive(false);
            root.tag = "Bubble";
            var prefab = root.AddComponent<BubbleMiniGame>();
            Set(prefab, "rigidbody2D", root.AddComponent<Rigidbody2D>());
            Set(prefab, "threeRend", root.AddComponent<SpriteRenderer>());
            Set(prefab, "collider2D", root.AddComponent<CircleCollider2D>());
            GameObject pop = Child("Pop", root.transform);
            Set(prefab, "particle", pop.AddComponent<ParticleSystem>());
            Set(prefab, "particlerRenderer", pop.AddComponent<ParticleSystemRenderer>());
            foreach (string field in new[] { "oneSprite", "dubleSprite", "trippleBubblesSprites" })
            {
                Set(prefab, field, new[] { Sprite.Create(null, new Rect(0, 0, 64, 64), Vector2.zero, 100) });
            }

            Host.RegisterPrefab("Prefabs/Bubbles/bubbleMiniGame", root);
            ui = Build<UIMiniGame>("MiniGameUI", panel =>
            {
                panel.scoreText = Ui<Text>("Score", panel.transform);
                panel.bubblesText = Ui<Text>("Bubbles", panel.transform);
                panel.speedS = Ui<Text>("Small", panel.transform);
                panel.speedM = Ui<Text>("Medium", panel.transform);
                panel.speedH = Ui<Text>("Large", panel.transform);
            });
            var kinds = new[] { 1f, 2f, 3f }.Select(size => new BubbleMiniGameController.BubbleParameters { size = size, speed = new Vector2(2, 2), chance = 1 / 3f }).ToArray();
            return Build<BubbleMiniGameController>("Bubbles", c => Set(c, "parameters", kinds));
        }

        [Fact]
        public void TappingARisenBubbleScoresThreeAndCountsIt()
        {
            var controller = Scene();
            Host.Frame();
            BubbleMiniGame bubble = controller.bubbles.Single(b => b.IsActive);
            Assert.True(bubble.transform.position.y < -5 * 1.2f);
            Assert.Equal(-2f, bubble.GetComponent<Rigidbody2D>().gravityScale);

            bubble.transform.position = new Vector3(4, 1);
            Vector3 screen = new Vector3((4 / (5 * 1280 / 720f) + 1) / 2 * 1280, (1 / 5f + 1) / 2 * 720);
            Host.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
            Host.Frame();
            Host.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
            Host.Frame();

            Assert.Equal("3", ui.scoreText.text);
            Assert.Equal("1", ui.bubblesText.text);
            Assert.True(bubble.IsCatched);
        }

        [Fact]
        public void ASingleBubbleScoresOne()
        {
            var controller = Scene();
            Host.Frame();
            BubbleMiniGame bubble = controller.bubbles.Single(b => b.IsActive);
            bubble.Spawn(Vector2.zero, 2, 1, 1, 1);
            bubble.Catch();
            Assert.Equal("1", ui.scoreText.text);
        }

        [Fact]
        public void SpeedButtonsStepTheKindsByFiveAndExitGoesToTheMenu()
        {
            Scene();
            Host.Frame();
            ui.PlusSpeed(0);
            ui.MinusSpeed(2);
            ui.MinusSpeed(2);
            Assert.Equal("Small 55", ui.speedS.text);
            Assert.Equal("Medium 50", ui.speedM.text);
            Assert.Equal("Large 40", ui.speedH.text);

            ui.Exit();
            Assert.True(LoadingPanel.Instance.CurrentState);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 10));
        }
    }
}
