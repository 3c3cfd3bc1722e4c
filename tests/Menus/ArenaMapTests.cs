using System;
using System.Linq;
using Io.Helpers.SaveSystem;
using Io.Location;
using Io.Location.Arenas;
using Io.UI;
using Io.UI.Main;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menus
{
    public class ArenaMapTests : MenuTest
    {
        private static readonly Sprite currentBack = Art("CurrentBack"), oldBack = Art("OldBack");
        private static readonly AudioClip unlockSound = AudioClip.Create("Unlock", 44100, 1, 44100, false);
        private static readonly Sprite[] glyphs = "0123456789+".Select(c => Art(c.ToString())).ToArray();
        private ArenaSelect map;
        private ArenaCell[] cells;

        private void BuildMap(int cellCount)
        {
            map = BuildMap(cellCount, out cells);
        }

        /// <summary>
        /// The arena map of an arena scene, kept active and moved off screen when hidden: a scroll view whose content
        /// holds the cells, 200 wide.
        /// </summary>
        internal static ArenaSelect BuildMap(int cellCount, out ArenaCell[] cells)
        {
            ArenaCell[] built = null;
            ArenaSelect map = Screen<ArenaSelect>(UILayout.Layout.ArenaSelect, m =>
            {
                ScrollRect scroll = Ui<ScrollRect>("Scroll", m.transform);
                scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 300);
                RectTransform content = Ui<RectTransform>("Content", Ui<RectTransform>("Viewport", scroll.transform));
                content.sizeDelta = new Vector2(1200, 300);
                HorizontalLayoutGroup layout = content.gameObject.AddComponent<HorizontalLayoutGroup>();
                layout.padding = new RectOffset(20, 20, 0, 0);
                layout.spacing = 10;
                Transform holder = Ui<RectTransform>("Holder", m.transform);
                built = Enumerable.Range(0, cellCount).Select(i => Cell(i, content, holder)).ToArray();
                Set(m, "scrollRect", scroll);
                Set(m, "trophyCount", Ui<Text>("Trophies", m.transform));
                Set(m, "content", content);
            }, false, true);
            cells = built;
            return map;
        }

        private static ArenaCell Cell(int index, Transform content, Transform holder)
        {
            ArenaCell cell = Ui<ArenaCell>("Cell" + index, content);
            cell.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 300);
            cell.gameObject.AddComponent<Animation>();
            FontFromTexture trophies = Ui<FontFromTexture>("TrophyGlyphs", cell.transform);
            Set(trophies, "textSprites", glyphs);
            foreach (string image in new[] { "backGround", "lockImage", "topImage", "currentTop", "backImage" })
            {
                Set(cell, image, Ui<Image>(image, cell.transform));
            }

            Set(cell, "nameText", Ui<Text>("Name", cell.transform));
            Set(cell, "nameText2", Ui<Text>("Name2", cell.transform));
            Set(cell, "trophyText", trophies);
            Set(cell, "currentBack", currentBack);
            Set(cell, "oldBack", oldBack);
            Set(cell, "holder", holder);
            Set(cell, "animationParts", new[] { Child("Rays", cell.transform) });
            Set(cell, "sound", unlockSound);
            return cell;
        }

        private bool Locked(int cell)
        {
            return Get<Image>(cells[cell], "lockImage").gameObject.activeSelf;
        }

        private bool LooksCurrent(int cell)
        {
            return Get<Image>(cells[cell], "currentTop").gameObject.activeSelf && Get<Image>(cells[cell], "backImage").sprite == currentBack;
        }

        [Fact]
        public void MapUnlocksArenasUpToTheSavedOneAndCentresTheCurrent()
        {
            // Pro has four arenas; the map holds five cells.
            ArenaHelper.currentMode = Mode.Classic1;
            Saver.GetCurrenetSave().currentArena = 1;
            Saver.GetCurrenetSave().Trophy = 180;
            BuildMap(5);

            map.Init(ArenasSettings.Current.simpleArenas1[1]);
            UILayout.SetLayoutActive(UILayout.Layout.ArenaSelect);
            Host.Frame();
            map.OpenCurrent();

            Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(0, 4).Select(Locked));
            Assert.False(cells[4].gameObject.activeSelf);
            Assert.Equal("Arena 2", Get<Text>(cells[1], "nameText").text);
            Assert.Equal("100+", Get<FontFromTexture>(cells[1], "trophyText").Text);
            Assert.Equal(4, Get<FontFromTexture>(cells[2], "trophyText").transform.childCount);
            Assert.True(LooksCurrent(1));
            Assert.False(LooksCurrent(0));
            Assert.Equal("180", Get<Text>(map, "trophyCount").text);

            ScrollRect scroll = Get<ScrollRect>(map, "scrollRect");
            Assert.Equal((20 + 200 + 10 + 100 - 300) / (1200f - 600f), scroll.horizontalNormalizedPosition, 5);
            map.MoveRight();
            Assert.Equal(0.1f, scroll.horizontalNormalizedPosition, 5);
            map.MoveLeft();
            map.MoveLeft();
            Assert.Equal(0f, scroll.horizontalNormalizedPosition);
        }

        [Fact]
        public void OnlyTheCurrentCellStartsPlayLockedOnesBuzz()
        {
            Saver.GetCurrenetSave().currentArena = 1;
            BuildMap(5);
            map.Init(ArenasSettings.Current.simpleArenas[1]);
            Screen<UILayout>(UILayout.Layout.InGame);
            // The end panel that opened the map, ready to play.
            bool started = false;
            Io.UI.EndGamePanel endPanel = Build<Io.UI.EndGamePanel>("EndGamePanel");
            endPanel.gameObject.SetActive(true);
            Set(endPanel, "action", (Action)(() => started = true));
            UILayout.SetLayoutActive(UILayout.Layout.ArenaSelect);

            cells[3].NextArena();
            Assert.True(Sounding(CantBuy));
            cells[0].NextArena();
            Assert.True(Sounding(Click));
            Assert.False(started);

            cells[1].NextArena();
            Assert.True(started);
            Assert.Equal(new Vector3(2560, 1440, 0), map.transform.position);
            Assert.True(Shown(UILayout.Layout.InGame));
        }

        /// <summary>The arena scene with the map open on the unlock of arena 4.</summary>
        private Scene UnlockFourthArena()
        {
            Host.SceneSetups["SimpleArena"] = () =>
            {
                BuildLoadingPanel();
                BuildMap(5);
                map.Init(ArenasSettings.Current.simpleArenas[2]);
            };
            Saver.GetCurrenetSave().currentArena = 2;
            SceneManager.LoadScene("SimpleArena");
            Host.Frame();
            UILayout.SetLayoutActive(UILayout.Layout.ArenaSelect);
            map.Show(3);
            return SceneManager.GetActiveScene();
        }

        [Fact]
        public void ANewArenaUnlocksWithItsAnimationThenItsCellReloadsTheArena()
        {
            Scene arena = UnlockFourthArena();

            Assert.True(ArenaCell.isAnimNow);
            Assert.True(Sounding(unlockSound));
            Assert.Equal(oldBack, Get<Image>(cells[1], "backImage").sprite);
            Assert.True(cells[3].GetComponent<Animation>().IsPlaying("OpenArenaAnim"));
            Assert.Same(Get<Transform>(cells[3], "holder"), cells[3].transform.parent);
            ScrollRect scroll = Get<ScrollRect>(map, "scrollRect");
            Assert.False(scroll.enabled);
            float position = scroll.horizontalNormalizedPosition;
            map.MoveRight();
            Assert.Equal(position, scroll.horizontalNormalizedPosition);

            Assert.True(Host.RunUntil(() => !ArenaCell.isAnimNow, 200));
            Assert.True(scroll.enabled);
            Assert.False(Get<Image>(cells[2], "currentTop").gameObject.activeSelf);
            Assert.True(cells[3].GetComponent<Animation>().IsPlaying("ShowStars"));
            Assert.Equal(3, cells[3].transform.parent.GetSiblingIndex());

            cells[3].NextArena();
            Assert.True(Loading.CurrentState);
            Assert.True(Host.RunUntil(() => !arena.isLoaded, 10));
            Assert.Equal("SimpleArena", ActiveScene);
        }

        [Fact]
        public void ATapOnTheNewCellWhileItFliesBackReloadsAnArenaThatTakesInput()
        {
            Scene arena = UnlockFourthArena();
            Assert.True(Host.RunUntil(() => Get<bool>(cells[3], "isLink"), 200));

            cells[3].NextArena();
            Assert.True(Host.RunUntil(() => !arena.isLoaded, 10));
            map.MoveRight();

            Assert.Equal(0.05f, Get<ScrollRect>(map, "scrollRect").horizontalNormalizedPosition, 5);
        }

        [Fact]
        public void ReturningToAReachedArenaMarksItCurrentAndThePreviousOld()
        {
            Saver.GetCurrenetSave().currentArena = 1;
            BuildMap(5);
            map.Init(ArenasSettings.Current.simpleArenas[1]);

            map.Open(2);

            Assert.True(LooksCurrent(2));
            Assert.False(Locked(2));
            Assert.False(LooksCurrent(1));
            Assert.True(Get<Image>(cells[1], "topImage").gameObject.activeSelf);
        }
    }
}
