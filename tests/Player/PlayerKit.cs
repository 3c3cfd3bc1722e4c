using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.CrossPlatformInput;
using Io;
using Io.Assets.Scripts.Props;
using Io.CrossPlatformInput;
using Io.Helpers.SaveSystem;
using Io.Location;
using Io.Location.Arenas;
using Io.Network;
using Io.Player;
using Io.Player.Bot;
using Io.Player.Bot.Ai;
using Io.Player.Properies;
using Io.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Tests.Player
{
    /// <summary>
    /// The objects a Classic match scene holds and the prefabs a match loads (GAPS 4.2), built as
    /// the scene and prefabs would hold them: a camera that follows, a spawner grid, the loading
    /// panel, the in-game scoreboard, the sprint button, the arena border and a SimpleArena.
    /// </summary>
    public abstract class PlayerTest : GameTest, IDisposable
    {
        protected readonly PlayerProperties playerProperties = ScriptableObject.CreateInstance<PlayerProperties>();
        protected readonly PlayerProperties botProperties = ScriptableObject.CreateInstance<PlayerProperties>();
        protected readonly NetworkPlayerProperties networkProperties = ScriptableObject.CreateInstance<NetworkPlayerProperties>();
        protected RecorderDirection[] botRecorders = new RecorderDirection[0];
        protected ScorePanel scorePanel;
        protected ShiftButton shiftButton;
        protected PlayerCameraController cameraController;

        protected PlayerTest()
        {
            UnityEngine.Random.InitState(7);
            // The match's sounds are not what these tests look at.
            Saver.SetPrefsBool("audio", false);
            Saver.GetCurrenetSave().tutorialNeed = false;
            networkProperties.teams = Enumerable.Range(0, 4)
                .Select(i => new NetworkPlayerProperties.Team { sprite = Sprite.Create(null, new Rect(0, 0, 8, 8), Vector2.zero, 100), color = Color.white })
                .ToArray();
        }

        /// <summary>Nothing the test drove may have thrown inside a frame (the host logs it and goes on).</summary>
        public void Dispose()
        {
            string[] errors = Host.Log.Where(line => line.StartsWith("Exception") || line.StartsWith("Error")).ToArray();
            Require(errors.Length == 0, string.Join("\n", errors));
        }

        protected static PlayerController Local => BasePlayer.localPlayer;

        protected static BotController[] Bots => BasePlayer.allPlayers.OfType<BotController>().ToArray();


        /// <summary>Registers the prefabs a match loads: the player, the bot, the weapon, the star, the end panel, the bonus-game banner and the store.</summary>
        protected void RegisterPrefabs()
        {
            PlayerPrefab<PlayerController>("Prefabs/Players/PlayerTail", playerProperties, networkProperties);
            PlayerPrefab<BotController>("Prefabs/Bots/PlayerBotTail", playerProperties, networkProperties, recorders: botRecorders);

            var weapon = new GameObject("WeaponNew");
            weapon.SetActive(false);
            weapon.AddComponent<CircleCollider2D>().isTrigger = true;
            var mesh = new GameObject("Mesh");
            mesh.transform.SetParent(weapon.transform, false);
            mesh.AddComponent<MeshRenderer>();
            Host.RegisterPrefab("WeaponNew", weapon);

            var star = new GameObject("Star");
            star.SetActive(false);
            star.AddComponent<SpriteRenderer>();
            star.AddComponent<CircleCollider2D>().isTrigger = true;
            star.AddComponent<StarObject>();
            Host.RegisterPrefab("Prefabs/Props/Star", star);

            UiPrefab("UIPrefabs/EndGamePanel", root => EndPanelFields(root.AddComponent<EndGamePanel>()));
            MiniGamePrefabs();
            Store();
        }

        protected static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>The main camera with the follow script, as every match scene holds it.</summary>
        protected PlayerCameraController BuildCamera()
        {
            cameraController = Build<PlayerCameraController>("Main Camera", c =>
            {
                c.gameObject.tag = "MainCamera";
                c.gameObject.AddComponent<Camera>();
            });
            return cameraController;
        }

        /// <summary>
        /// The spawner: four spawn circles in the arena's corners and a 5 x 5 grid of destination
        /// cells 20 units wide over the 100 x 100 arena, all of chance 1.
        /// </summary>
        protected static T BuildSpawner<T>(Action<T> setup = null) where T : Spawner
        {
            return Build<T>("Spawner", spawner =>
            {
                Set(spawner, "spawns", new[]
                {
                    new Spawner.SpawnPoint { center = new Vector2(-30, -30), radius = 3 },
                    new Spawner.SpawnPoint { center = new Vector2(30, -30), radius = 3 },
                    new Spawner.SpawnPoint { center = new Vector2(30, 30), radius = 3 },
                    new Spawner.SpawnPoint { center = new Vector2(-30, 30), radius = 3 }
                });
                Set(spawner, "points", Grid(5, 20));
                setup?.Invoke(spawner);
            });
        }

        /// <summary>Rows of destination cells (Spawner.ArrayHelper is the inspector's row type).</summary>
        protected static Array Grid(int count, float cell)
        {
            Type rowType = typeof(Spawner).GetNestedType("ArrayHelper", BindingFlags.NonPublic);
            Array rows = Array.CreateInstance(rowType, count);
            for (int i = 0; i < count; i++)
            {
                var cells = new Spawner.DirectionPoint[count];
                for (int j = 0; j < count; j++)
                {
                    cells[j] = new Spawner.DirectionPoint
                    {
                        center = new Vector2((i - (count - 1) / 2f) * cell, (j - (count - 1) / 2f) * cell),
                        size = new Vector2(cell, cell),
                        chance = 1
                    };
                }

                object row = Activator.CreateInstance(rowType);
                rowType.GetField("points").SetValue(row, cells);
                rows.SetValue(row, i);
            }

            return rows;
        }

        /// <summary>
        /// The Classic match scene, then the match itself: the arena is queued the first Classic
        /// settings with that many bots, and frames run until the fake lobby wait is over.
        /// </summary>
        protected SimpleArena StartMatch(int bots, Action buildSpawner = null)
        {
            RegisterPrefabs();
            BuildCamera();
            if (buildSpawner == null)
            {
                BuildSpawner<Spawner>();
            }
            else
            {
                buildSpawner();
            }

            var canvas = new GameObject("Canvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            Build<LoadingPanel>("LoadingPanel", panel =>
            {
                panel.mainObject = Child("Main", panel.transform);
                panel.playerCount = Ui<Text>("Count", Child("Players", panel.transform).transform);
            });
            var inGame = new GameObject("InGameLayout");
            inGame.AddComponent<RectTransform>();
            scorePanel = Build<ScorePanel>("ScoreUI", panel =>
            {
                Set(panel, "stars", Ui<Text>("Stars", panel.transform));
                Set(panel, "level", Ui<Text>("Level", panel.transform));
                Set(panel, "names", Enumerable.Range(0, 3).Select(i => Ui<Text>("Name" + i, panel.transform)).ToArray());
                Set(panel, "scores", Enumerable.Range(0, 3).Select(i => Ui<Text>("Score" + i, panel.transform)).ToArray());
            }, inGame.transform);
            shiftButton = Build<ShiftButton>("Shift", button =>
            {
                Set(button, "button", Ui<Image>("Button", button.transform));
                Set(button, "fill", Ui<Image>("Fill", button.transform));
            }, canvas.transform);
            var border = new GameObject("Border");
            border.transform.localScale = new Vector3(100, 100, 1);

            LocationSettings settings = JsonUtility.FromJson<LocationSettings>(JsonUtility.ToJson(ArenasSettings.Current.simpleArenas[0]));
            settings.playerCount = bots;
            GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, settings);
            SimpleArena arena = Build<SimpleArena>("Arena", a =>
            {
                Set(a, "botProperties", botProperties);
                Set(a, "playerProp", playerProperties);
                Set(a, "networkPlayerProperties", networkProperties);
                Set(a, "backObject", border.transform);
            });
            Require(Host.RunUntil(() => arena.IsGameRun, 400), "the match did not start");
            return arena;
        }

        /// <summary>
        /// The on-screen stick under the canvas: a 230 px wide frame at (200, 150) whose first child
        /// is the knob, with its circle, knob and touch-plane images.
        /// </summary>
        protected static Joystick BuildJoystick(bool ghost = false)
        {
            var canvas = GameObject.Find("Canvas") ?? new GameObject("Canvas");
            return Build<Joystick>("Joystick", stick =>
            {
                var rect = stick.gameObject.AddComponent<RectTransform>();
                rect.SetParent(canvas.transform, false);
                rect.sizeDelta = new Vector2(230, 230);
                rect.anchoredPosition = new Vector2(200, 150);
                var knob = Ui<Image>("Knob", rect);
                Set(stick, "button", knob);
                Set(stick, "circle", Ui<Image>("Circle", rect));
                Set(stick, "plane", Ui<Image>("Plane", rect));
                Set(stick, "ghost", ghost);
            });
        }

        /// <summary>The sprint button of the match screen, feeding the virtual button "Sprint".</summary>
        protected static InputButton BuildSprintButton()
        {
            return Build<InputButton>("SprintButton", button => Set(button, "buttonName", "Sprint"));
        }

        /// <summary>A press, drag or release as the event system delivers it: inside the next frame.</summary>
        protected static void Pointer(Action<PointerEventData> handler, Vector2 position, Vector2? pressPosition = null)
        {
            Host.OnNextUpdate(() => handler(new PointerEventData(null) { position = position, pressPosition = pressPosition ?? position }));
            Host.Frame();
        }

        /// <summary>The end-of-life panel's Play, once its countdown (none for a short life) allows it.</summary>
        protected static void PressPlay()
        {
            Host.RunFor(0.5f);
            UnityEngine.Object.FindObjectOfType<EndGamePanel>().OnPlayButton();
            Host.Frame();
        }

        /// <summary>Lets the spawn protection (3 s) of everyone run out.</summary>
        protected void WaitProtection()
        {
            Host.RunFor(networkProperties.immortalTime + 0.1f);
        }

        /// <summary>The engine's trigger message for a body of victim touching a collider, as the physics would send it.</summary>
        protected static void Touch(GameObject body, Collider2D other)
        {
            Host.SendMessage(body, "OnTriggerEnter2D", other);
        }

        protected static Collider2D WeaponOf(BasePlayer player)
        {
            return Get<CircleCollider2D[]>(player, "weaponColliders")[0];
        }

        protected static Rigidbody2D[] TailsOf(BasePlayer player)
        {
            return Get<Rigidbody2D[]>(player, "tails");
        }

        private static void Require(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }
    }
}
