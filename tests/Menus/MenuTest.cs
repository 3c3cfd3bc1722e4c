using System;
using System.Collections.Generic;
using System.Linq;
using Io.Sounds;
using Io.UI;
using Io.UI.Main;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Tests.Menus
{
    /// <summary>
    /// The main scene's menu objects as the scene holds them: each screen an object with its UILayout
    /// and its script, the loading overlay kept across scenes, the store manager and the menu loader.
    /// Settings and the save system are loaded first, as the loader scene does.
    /// </summary>
    public abstract class MenuTest : GameTest
    {
        protected readonly AudioClip Click = AudioClip.Create("Click", 44100, 1, 44100, false);
        protected readonly AudioClip CantBuy = AudioClip.Create("CantBuy", 44100, 1, 44100, false);
        protected readonly Dictionary<string, GameObject> ModeButtons = new Dictionary<string, GameObject>();
        protected LoadingPanel Loading;

        protected MenuTest()
        {
            Io.Assets.Scripts.Helpers.InstantSettings.Load();
            Io.Assets.Scripts.Helpers.GameSettings.Load();
            Io.Helpers.SaveSystem.Saver.Init();
            RegisterSounds();
        }

        protected static string ActiveScene
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        /// <summary>A screen: UILayout first, then the screen's script, whose fields setup sets.</summary>
        protected static T Screen<T>(UILayout.Layout layout, Action<T> setup = null, bool isActive = false, bool alwaysActive = false) where T : Component
        {
            var go = new GameObject(layout.ToString());
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            UILayout ui = go.AddComponent<UILayout>();
            Set(ui, "currentLayout", layout);
            Set(ui, "isActive", isActive);
            Set(ui, "alwaysActive", alwaysActive);
            Set(ui, "additionalActiveGO", new GameObject[0]);
            T component = typeof(T) == typeof(UILayout) ? (T)(Component)ui : go.AddComponent<T>();
            setup?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        protected static bool Shown(UILayout.Layout layout)
        {
            return UILayout.GetLayout(layout, typeof(UILayout)).gameObject.activeSelf;
        }

        protected LoadingPanel BuildLoadingPanel()
        {
            return Loading = LoadingOverlay();
        }

        protected static MainMenu BuildMainMenu(bool isActive = false)
        {
            return Screen<MainMenu>(UILayout.Layout.MainMenu, menu =>
            {
                menu.gameObject.AddComponent<CanvasRenderer>();
                Set(menu, "nameField", Ui<InputField>("Name", menu.transform));
                Set(menu, "blinkImage", Ui<RawImage>("Blink", menu.transform));
                Set(menu, "starsCount", Ui<Text>("Coins", menu.transform));
                Set(menu, "trophyCount", Ui<Text>("Trophies", menu.transform));
                Set(menu, "allAnimator", new[] { Ui<Animator>("Logo", menu.transform) });
                Set(menu, "deleyedInimation", new[] { Ui<Animator>("Shop", menu.transform), Ui<Animator>("Settings", menu.transform) });
                Set(menu, "startButton", new[] { Ui<RectTransform>("Play", menu.transform) });
                Set(menu, "playWithFriend", Ui<Button>("Friends", menu.transform));
                Set(menu, "daylyRewardsButton", Ui<Button>("Daily", menu.transform).gameObject);
            }, isActive);
        }

        /// <summary>Mode buttons, each locked by a "LockBack" child holding the trophies that unlock it.</summary>
        protected ModeSelect BuildModeSelect()
        {
            var locks = new List<Text>();
            ModeSelect modes = Screen<ModeSelect>(UILayout.Layout.ModeSelect, m =>
            {
                Set(m, "stars", Ui<Text>("Coins", m.transform));
                Set(m, "trophy", Ui<Text>("Trophies", m.transform));
                foreach ((string name, int trophies) in new[] { ("Classic", 0), ("Pro", 50), ("Survival", 100), ("Team", 200), ("King", 300), ("Smash", 500), ("Duel", 800) })
                {
                    GameObject button = Ui<Button>(name, m.transform).gameObject;
                    Text counter = Ui<Text>("Count", Ui<Image>("LockBack", button.transform).transform);
                    counter.text = trophies.ToString();
                    locks.Add(counter);
                    ModeButtons[name] = button;
                }

                Set(m, "modsLocksCounters", locks.ToArray());
            });
            return modes;
        }

        protected static TeamSelect BuildTeamSelect()
        {
            return Screen<TeamSelect>(UILayout.Layout.TeamSelect, t =>
            {
                Set(t, "stars", Ui<Text>("Coins", t.transform));
                Set(t, "trophy", Ui<Text>("Trophies", t.transform));
            });
        }

        /// <summary>The character shop with its coin counter; its cells are the character shop's own job.</summary>
        protected static CharacterPanel BuildCharacterShop()
        {
            return Screen<CharacterPanel>(UILayout.Layout.CharacterShop, p => Set(p, "starsText", Ui<Text>("Coins", p.transform)));
        }

        /// <summary>A popup prefab under a canvas, as MessagePanel and RatePanel load them.</summary>
        protected static void RegisterPopups()
        {
            Build<Canvas>("Canvas");
            Host.RegisterPrefab("UIPrefabs/MessagePanel", MessagePanelParts(Child("MessagePanel", null)).gameObject);
            RatePanelPrefab();
        }

        /// <summary>Whether the clip is playing on the sound manager.</summary>
        protected static bool Sounding(AudioClip clip)
        {
            SoundManager manager = UnityEngine.Object.FindObjectOfType<SoundManager>();
            return manager != null && manager.GetComponents<AudioSource>().Any(s => s.clip == clip && s.isPlaying);
        }

        protected static Sprite Art(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero, 100);
            sprite.name = name;
            return sprite;
        }

        protected static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>The SoundManager prefab: the click and the can't-buy sound, each on its own layer.</summary>
        private void RegisterSounds()
        {
            SoundManagerPrefab(new int[0], (SoundType.UiClick, Click, 0, 0), (SoundType.OnCantBuy, CantBuy, 1, 0));
        }
    }
}
