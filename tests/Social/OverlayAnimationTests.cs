using Io.Sounds;
using Io.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    public class OverlayAnimationTests : GameTest
    {
        private static AnimationUI Overlay(string key)
        {
            return Build<AnimationUI>(key, a => Set(a, "key", key));
        }

        [Fact]
        public void PlayingAKeyShowsItsOverlayWithItsSoundAndStopCallsBack()
        {
            SoundManagerPrefab(new int[0], (SoundType.OnRevenge, AudioClip.Create("OnRevenge", 44100, 1, 44100, false), 0, 0));
            AnimationUI revenge = Overlay("Revenge");
            GameObject copy = Overlay("Revenge").gameObject;
            Host.Frame();
            Assert.False(revenge.gameObject.activeSelf);
            Assert.True(copy == null);
            int ended = 0;

            AnimationUI.Play("Revenge", () => ended++);
            Assert.True(revenge.gameObject.activeSelf);
            Assert.Equal(new[] { "OnRevenge" }, Sounds.Playing());
            revenge.Stop();

            Assert.Equal(1, ended);
            Assert.False(revenge.gameObject.activeSelf);
        }

        [Fact]
        public void AKilledOrUnknownKeyCallsBackAtOnce()
        {
            AnimationUI tryAgain = Overlay("TryAgain");
            Host.Frame();
            int ended = 0;

            AnimationUI.Kill("TryAgain");
            Host.Frame();
            AnimationUI.Play("TryAgain", () => ended++);
            AnimationUI.Play("MatchWin", () => ended++);

            Assert.True(tryAgain == null);
            Assert.Equal(2, ended);
        }
    }
}
