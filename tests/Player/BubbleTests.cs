using System.Linq;
using Io.Assets.Scripts.Helpers;
using Io.Helpers;
using Io.Props;
using UnityEngine;
using Xunit;

namespace Game.Tests.Player
{
    public class BubbleTests : PlayerTest
    {
        private static Sprite Art(string name)
        {
            return Sprite.Create(null, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100);
        }

        /// <summary>The star bubble prefab: body, three sprite layers, trigger circle, pop particles.</summary>
        private static void RegisterBubble()
        {
            var root = new GameObject("bubble");
            root.SetActive(false);
            var bubble = root.AddComponent<Bubble>();
            Set(bubble, "rigidbody2D", root.AddComponent<Rigidbody2D>());
            Set(bubble, "collider2D", root.AddComponent<CircleCollider2D>());
            Set(bubble, "visualStatus", root.AddComponent<VisualStatus>());
            foreach (string layer in new[] { "threeRend", "topRend", "bottomRenderer" })
            {
                Set(bubble, layer, Child(layer, root.transform).AddComponent<SpriteRenderer>());
            }

            Set(bubble, "particle", Child("Pop", root.transform).AddComponent<ParticleSystem>());
            Set(bubble, "oneSprite", Art("one"));
            Set(bubble, "bottomOneSprite", Art("bottom"));
            Set(bubble, "trippleBubblesSprites", new[] { Art("three") });
            Host.RegisterPrefab("Prefabs/Bubbles/bubble", root);
        }

        [Fact]
        public void BubblesRiseInSeparateLanesAndPayTheLocalPlayerStars()
        {
            StartMatch(0);
            RegisterBubble();
            var controller = Build<BubbleController>("Bubbles");
            var lanes = controller.bubbles.Where(b => b.IsActive).Select(b => Mathf.FloorToInt((b.transform.position.x + 65) / 6.5f)).ToArray();
            Assert.Equal(5, lanes.Distinct().Count());

            Host.Frame();
            Bubble triple = controller.bubbles.First(b => b.IsActive && b.transform.position.y == -90);
            Assert.NotNull(Get<SpriteRenderer>(triple, "threeRend").sprite);
            Host.RunFor(1f);
            Assert.InRange(triple.transform.position.y, -85.5f, -84.5f);

            Collider2D head = Local.HeadTransform.GetComponent<Collider2D>();
            Bubble single = controller.bubbles.First(b => b.IsActive && b != triple);
            Touch(single.gameObject, head);
            Touch(triple.gameObject, head);
            var statistic = Local.GetEndGameStatistic();
            Assert.Equal(4 * GameSettings.Loaded.rewardBubble, Local.Stars);
            Assert.Equal(1, statistic.ballon1);
            Assert.Equal(1, statistic.ballon3);
            Assert.False(Get<Collider2D>(single, "collider2D").enabled);
            Host.RunFor(5.1f);
            Assert.False(single.IsActive);

            // While the match stands (no connection), the bubbles stand too.
            Application.internetReachability = NetworkReachability.NotReachable;
            Host.Frames(2);
            Assert.False(triple.GetComponent<Rigidbody2D>().simulated);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Host.Frames(2);
            Assert.True(triple.GetComponent<Rigidbody2D>().simulated);
        }

        [Fact]
        public void BonusBubblesPayTheCoinsOfTheirKind()
        {
            StartMatch(0);
            var root = new GameObject("bubbleMiniV2");
            root.SetActive(false);
            var prefab = root.AddComponent<BubbleMiniGameV2>();
            Set(prefab, "rigidbody2D", root.AddComponent<Rigidbody2D>());
            Set(prefab, "spriteRender", root.AddComponent<SpriteRenderer>());
            Set(prefab, "collider2D", root.AddComponent<CircleCollider2D>());
            Set(prefab, "visualStatus", root.AddComponent<VisualStatusV2>());
            Set(prefab, "particle", Child("Pop", root.transform).AddComponent<ParticleSystem>());
            Set(prefab, "maxHeight", 60f);
            Host.RegisterPrefab("Prefabs/Bubbles/bubbleMiniV2", root);
            var kinds = new[] { 1, 3 }.Select(coins => new BubbleMiniGameControllerV2.BubbleParameters
            {
                size = coins, speed = new Vector2(0.05f, 0.05f), chance = 0.5f, sprites = new[] { Art("coin") }, coins = coins
            }).ToArray();
            var controller = Build<BubbleMiniGameControllerV2>("BonusBubbles", c => Set(c, "bubbleParameters", kinds));
            Host.Frame();

            BubbleMiniGameV2 bubble = controller.bubbles.First(b => b.IsActive);
            float y = bubble.transform.position.y;
            Host.RunFor(1f);
            Assert.InRange(bubble.transform.position.y - y, 2.4f, 2.6f);
            int coinsOfKind = (int)bubble.transform.localScale.x;
            Touch(bubble.gameObject, Local.HeadTransform.GetComponent<Collider2D>());
            Touch(bubble.gameObject, Local.HeadTransform.GetComponent<Collider2D>());
            Assert.Equal(coinsOfKind, Local.Stars);
            Assert.True(bubble.IsAinimating);
            Host.RunFor(5.1f);
            Assert.False(bubble.IsActive);
        }
    }
}
