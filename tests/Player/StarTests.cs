using System.Linq;
using Io.Assets.Scripts.Props;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Player
{
    public class StarTests : PlayerTest
    {
        [Fact]
        public void DroppedStarScattersThenHomesOnThePlayerHeadingForIt()
        {
            StartMatch(0);
            WaitProtection();
            Vector2 drop = Local.Position + new Vector2(0, 8);
            StarPool.Current.InitStars(drop, 1);
            StarObject star = StarPool.Current.activeStars[0];
            Host.RunFor(0.3f);
            Vector2 spot = star.transform.position;
            Assert.InRange(Vector2.Distance(drop, spot), 4.8f, 7.2f);

            Local.transform.position = spot - Local.Direction * 2.5f;
            Assert.True(Host.RunUntil(() => Local.Stars == 1, 100));
            Assert.False(star.gameObject.activeSelf);
            Assert.Empty(StarPool.Current.activeStars);
            Assert.Equal("1", Get<Text>(scorePanel, "stars").text);
        }

        [Fact]
        public void TouchDuringTheScatterDoesNotCountButAfterItDoes()
        {
            StartMatch(0);
            WaitProtection();
            StarPool.Current.InitStars(Local.Position + new Vector2(20, 0), 1);
            StarObject star = StarPool.Current.activeStars[0];
            var head = Local.HeadTransform.GetComponent<Collider2D>();

            Touch(star.gameObject, head);
            Assert.Equal(0, Local.Stars);
            Host.RunFor(0.3f);
            Touch(star.gameObject, head);
            Assert.Equal(1, Local.Stars);
        }

        [Fact]
        public void UnseenStarsNobodyTakesGoBackToThePoolAsDoStarsOnANewScene()
        {
            StartMatch(0);
            StarPool.Current.InitStars(Local.Position + new Vector2(60, 0), 2);
            Host.RunFor(5.5f);
            Assert.Empty(StarPool.Current.activeStars);

            StarPool.Current.InitStars(Local.Position + new Vector2(0, 8), 3);
            var pool = StarPool.Current;
            SceneManager.LoadScene("Main");
            Host.Frames(5);
            Assert.Same(pool, StarPool.Current);
            // The two stars given back were used again, and one more was made.
            Assert.Equal(3, pool.transform.childCount);
            Assert.Empty(pool.activeStars);
            Assert.Empty(pool.GetComponentsInChildren<StarObject>());
        }

        [Fact]
        public void ThePoolOfASceneLoadedAgainStaysTheOnlyOne()
        {
            Host.SceneSetups["Bubbles"] = () => Build<StarPool>("StarPool");
            SceneManager.LoadScene("Bubbles");
            Host.Frame();
            SceneManager.LoadScene("Bubbles");
            Host.Frames(2);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<StarPool>());
        }
    }
}
