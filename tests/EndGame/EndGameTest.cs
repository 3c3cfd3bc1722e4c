// What an arena scene holds for the end-of-round panel (canvas, loading overlay, the running arena) and the
// UI prefabs that the panel and its popups load, built as the scenes and prefabs would hold them.
using System;
using System.Linq;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Location;
using Io.Location.Arenas;
using Io.UI;
using Io.UI.EndGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EndGame
{
    public abstract class EndGameTest : GameTest
    {
        protected Save save;
        protected Canvas canvas;
        protected LoadingPanel loading;

        protected EndGameTest()
        {
            // Sound off, as the player may set it: the sound prefab holds only clips.
            Saver.SetPrefsBool("audio", false);
            UiPrefab("UIPrefabs/EndGamePanel", root => EndPanelFields(root.AddComponent<EndGamePanel>()));
            Store();
            RatePanelPrefab();
            MiniGamePrefabs();
            RentPrefabs();
        }

        /// <summary>The panel the game shows (BaseEndGame's instance).</summary>
        protected static BaseEndGame Panel
        {
            get { return GetStatic<BaseEndGame>(typeof(BaseEndGame), "instance"); }
        }

        protected static GameObject Node(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Loads an arena scene and builds what it holds (sceneUi adds the mode's own panel under the canvas),
        /// then does what the arena's Start does before spawning: registers itself on its settings and passes
        /// the start gate.
        /// </summary>
        protected T OpenArena<T>(string scene, LocationSettings settings, Action<Transform> sceneUi = null) where T : MonoBehaviour, IArena
        {
            // The store, started by the main menu (it loads the offer packs).
            Assert.True(Io.Ads.InAppPurchasingManager.current.IsInitialized());
            SceneManager.LoadScene(scene);
            Host.Frame();
            canvas = Ui<Canvas>("Canvas");
            sceneUi?.Invoke(canvas.transform);
            loading = LoadingOverlay();
            loading.Show(false);

            var arenaObject = new GameObject(scene);
            arenaObject.SetActive(false);
            T arena = arenaObject.AddComponent<T>();
            typeof(T).GetProperty("Settings").SetValue(arena, settings);
            ArenaHelper.currentArena = arena;
            ArenaHelper.SetCurrentMode();
            save = Saver.GetCurrenetSave();
            save.tutorialNeed = false;
            Assert.True(BaseEndGame.IsCanStart(() => { }, 0));
            return arena;
        }

        /// <summary>A mode's own result panel as its scene holds it, under the canvas.</summary>
        protected static T ScenePanel<T>(Transform canvas, Action<T> fill = null) where T : BaseEndGame
        {
            return Build<T>(typeof(T).Name, panel =>
            {
                panel.gameObject.AddComponent<RectTransform>();
                EndPanelFields(panel);
                fill?.Invoke(panel);
            }, canvas);
        }

        /// <summary>A life ends: the panel opens as the respawn manager opens it, and its count-up runs out.</summary>
        protected static void ShowEnd(BaseEndGameStatistic statistic, Action onEnd, bool isEndGame = true)
        {
            BaseEndGame.Show(statistic, onEnd, false, isEndGame);
            Host.RunFor(1.1f);
            AssertNoException();
        }

        protected static BaseEndGameStatistic Life(int score, int stars, float liveTime, string killer, params (string name, int count)[] kills)
        {
            return new BaseEndGameStatistic
            {
                score = score,
                stars = stars,
                liveTime = liveTime,
                killer = killer,
                kills = kills.ToDictionary(k => k.name, k => k.count)
            };
        }

        protected static string TextOf(object owner, string field)
        {
            return Get<Text>(owner, field).text;
        }

        protected static bool ActiveOf(object owner, string field)
        {
            object value = Get<object>(owner, field);
            var go = value as GameObject ?? ((Component)value).gameObject;
            return go.activeSelf;
        }

        /// <summary>The wait as if it had started that many seconds ago.</summary>
        protected void Waited(float seconds, float wait)
        {
            save.endGameSave.lastEndGameTime = DateTime.UtcNow.AddSeconds(-seconds).Ticks;
            save.endGameSave.lastRespwanTime = wait;
        }

        protected static void AssertNoException()
        {
            Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
        }

        protected static int ActiveSceneAfterLoad()
        {
            Host.Frames(Host.SceneLoadFrames);
            return SceneManager.GetActiveScene().buildIndex;
        }
    }
}
