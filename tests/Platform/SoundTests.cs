using System.Linq;
using Io.Assets.Scripts.Sounds;
using Io.Helpers.SaveSystem;
using Io.Sounds;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Platform
{
    public class SoundTests : GameTest
    {
        private readonly AudioClip click = Clip("Click");
        private readonly AudioClip kill = Clip("Kill");
        private readonly AudioClip select = Clip("Select");
        private readonly AudioClip killTop = Clip("KillTop");
        private readonly AudioClip bubble = Clip("Bubble");

        public SoundTests()
        {
            // Click alone on layer 0; kill, select and kill-top share layer 1 by priority; bubbles on layer 2, split into a pool.
            SoundManagerPrefab(new[] { 2 }, (SoundType.UiClick, click, 0, 0), (SoundType.OnKill, kill, 1, 2), (SoundType.OnSelect, select, 1, 1),
                (SoundType.OnKillTop, killTop, 1, 3), (SoundType.OnBubble, bubble, 2, 0));
        }

        [Fact]
        public void ButtonsClickAndMusicLoops()
        {
            Button plain = Build<ButtonSound>("Play", b => b.gameObject.AddComponent<Button>()).GetComponent<Button>();
            AudioClip own = Clip("Own");
            Button special = Build<ButtonSound>("Buy", b => { b.gameObject.AddComponent<Button>(); Set(b, "clip", own); }).GetComponent<Button>();
            AudioClip[] tracks = { Clip("Track1"), Clip("Track2") };
            MusicManager music = Build<MusicManager>("Music", m => m.clips = tracks);
            Host.Frame();

            plain.onClick.Invoke();
            special.onClick.Invoke();

            Assert.Equal(new[] { click, own }, Playing());
            Assert.Contains(music.source.clip, tracks);
            Assert.True(music.source.isPlaying);
            Assert.True(music.source.loop);
            Assert.Equal(0.5f, music.source.volume);
        }

        [Fact]
        public void WithAudioOffNothingSounds()
        {
            Saver.SetPrefsBool("audio", false);
            Button button = Build<ButtonSound>("Play", b => b.gameObject.AddComponent<Button>()).GetComponent<Button>();
            MusicManager music = Build<MusicManager>("Music", m => m.clips = new[] { Clip("Track") });
            Host.Frame();

            button.onClick.Invoke();
            SoundManager.Play(SoundType.OnKill);

            Assert.Null(UnityEngine.Object.FindObjectOfType<SoundManager>());
            Assert.Null(music.source);
        }

        [Fact]
        public void ALowerPrioritySoundIsDroppedWhileItsLayerIsBusy()
        {
            SoundManager.Play(SoundType.OnKill);
            SoundManager.Play(SoundType.OnSelect);
            Assert.Equal(new[] { kill }, Playing());

            SoundManager.Play(SoundType.OnKillTop);
            Assert.Equal(new[] { killTop }, Playing());

            Host.RunFor(1.1f);
            SoundManager.Play(SoundType.OnSelect);
            Assert.Equal(new[] { select }, Playing());
        }

        [Fact]
        public void APooledLayerOverlapsFiveSoundsThenReusesTheFirst()
        {
            for (int i = 0; i < 5; i++)
            {
                SoundManager.Play(SoundType.OnBubble);
            }

            Assert.Equal(5, Playing().Length);
            Host.RunFor(0.5f);
            SoundManager.Play(SoundType.OnBubble);
            Host.RunFor(0.6f);

            Assert.Same(Sources().First(s => s.clip == bubble), Sources().Single(s => s.isPlaying));
        }

        private static AudioClip Clip(string name)
        {
            return AudioClip.Create(name, 44100, 1, 44100, false);
        }

        private static AudioSource[] Sources()
        {
            return UnityEngine.Object.FindObjectOfType<SoundManager>().GetComponents<AudioSource>();
        }

        private static AudioClip[] Playing()
        {
            return Sources().Where(s => s.isPlaying).Select(s => s.clip).ToArray();
        }
    }
}
