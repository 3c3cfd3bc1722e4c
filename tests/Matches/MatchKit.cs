// The test kit of the match jobs: the prefabs the arenas load by path (players, bots, weapon, star, score boards,
// end panel, tutorial enemies, lobby cells) and the objects an arena scene holds (camera, spawner, border, in-game
// canvas, sprint button, the arena component with its property assets).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Io;
using Io.Assets.Scripts.Props;
using Io.Assets.Scripts.UI.Tutorial;
using Io.Helpers.SaveSystem;
using Io.Location;
using Io.Location.Arenas;
using Io.Network;
using Io.Player;
using Io.Player.Bot;
using Io.Player.Properies;
using Io.UI;
using Io.UI.Scores;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Matches
{
    public abstract class MatchTest : GameTest
    {
        protected readonly Material material = new Material(Shader.Find("Sprites/Default"));
        protected readonly PlayerProperties playerProperties = ScriptableObject.CreateInstance<PlayerProperties>();
        protected readonly PlayerProperties botProperties = ScriptableObject.CreateInstance<PlayerProperties>();
        protected readonly NetworkPlayerProperties networkProperties = ScriptableObject.CreateInstance<NetworkPlayerProperties>();
        protected readonly BotProperties botBrain = ScriptableObject.CreateInstance<BotProperties>();
        protected readonly BotProperties stupidBotBrain = ScriptableObject.CreateInstance<BotProperties>();
        protected readonly LoadingPanel loadingPanel;

        protected MatchTest()
        {
            UnityEngine.Random.InitState(7);
            Saver.SetPrefsBool("audio", false);
            Saver.GetCurrenetSave().tutorialNeed = false;
            networkProperties.teams = Enumerable.Range(0, 5).Select(i => new NetworkPlayerProperties.Team { sprite = Resources.Load<Sprite>("Teams/" + i) }).ToArray();
            PlayerPrefab<PlayerController>("Prefabs/Players/PlayerTail", playerProperties, networkProperties);
            PlayerPrefab<BotController>("Prefabs/Bots/PlayerBotTail", botProperties, networkProperties, botBrain);
            PlayerPrefab<BotController>("Prefabs/Bots/StupidBotTail", botProperties, networkProperties, stupidBotBrain);
            WeaponPrefab();
            Prefab<StarObject>("Prefabs/Props/Star", star =>
            {
                star.gameObject.AddComponent<SpriteRenderer>();
                star.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
            });
            Prefab<ScorePanel>("UIPrefabs/Scores/BaseScoreUI", ScoreRows, true);
            Prefab<DeathScorePanel>("UIPrefabs/Scores/DeathScoreUI", panel =>
            {
                ScoreRows(panel);
                Set(panel, "leftPlayers", Ui<Text>("Left", panel.transform));
            }, true);
            Prefab<TeamScorePanel>("UIPrefabs/Scores/TeamScoreUI", panel =>
            {
                ScoreRows(panel);
                Set(panel, "teamTickets", Enumerable.Range(0, 4).Select(i => Ui<Text>("Tickets" + i, panel.transform)).ToArray());
            }, true);
            UiPrefab("UIPrefabs/EndGamePanel", root => EndPanelFields(root.AddComponent<EndGamePanel>()));
            MiniGamePrefabs();
            for (int i = 1; i <= 4; i++)
            {
                Prefab<EnemyTutorial>("Prefabs/Bots/EnemiesPref/Enemy" + i, enemy =>
                {
                    enemy.gameObject.AddComponent<Animation>();
                    enemy.spriteHideMat = enemy.weaponHideMat = material;
                    enemy.spriteRend = new[] { Sprite(Child<Transform>("Head", enemy.transform)) };
                    enemy.weaponsRend = new[] { Child<MeshRenderer>("WeaponMesh", enemy.transform) };
                    enemy.target = Child<Transform>("Target", enemy.transform).gameObject;
                    Child<CircleCollider2D>("Weapon", enemy.transform).gameObject.AddComponent<EnemyWeaponTutorial>();
                });
            }

            Store();
            UiPrefab("UIPrefabs/RealCharPref", root => CharCell(root));
            loadingPanel = LoadingOverlay();
        }

        protected static IEnumerable<BasePlayer> Players
        {
            get { return BasePlayer.allPlayers.ToList(); }
        }

        protected static BotController[] Bots
        {
            get { return BasePlayer.allPlayers.OfType<BotController>().ToArray(); }
        }

        protected static PlayerController Local
        {
            get { return BasePlayer.localPlayer; }
        }

        /// <summary>The arena the menu chose, handed to the next scene as the mode screens do.</summary>
        protected static void Choose(LocationSettings settings)
        {
            GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, settings);
        }

        /// <summary>Loads the scene as the game asks for it, with the objects the scene holds built by scene.</summary>
        protected static void Load(string sceneName, Action scene)
        {
            Host.SceneSetups[sceneName] = scene;
            SceneManager.LoadSceneAsync(sceneName);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == sceneName, 10));
        }

        /// <summary>The objects of an arena scene, then the arena component itself with its inspector values.</summary>
        protected T ArenaScene<T>(Action<T> setup = null, Func<Spawner> spawnerKind = null, float border = 100) where T : Component
        {
            BuildCamera();
            (spawnerKind ?? (() => ArenaSpawner<Spawner>()))();

            var back = new GameObject("Back");
            back.transform.localScale = new Vector3(border, border, 1);
            Transform canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
            Ui<RectTransform>("InGameLayout", canvas);
            Build<ShiftButton>("Shift", button =>
            {
                Set(button, "button", Ui<Image>("Button", button.transform));
                Set(button, "fill", Ui<Image>("Fill", button.transform));
            }, canvas);
            return Build<T>(typeof(T).Name, arena =>
            {
                Set(arena, "botProperties", botProperties);
                Set(arena, "playerProp", playerProperties);
                Set(arena, "networkPlayerProperties", networkProperties);
                Set(arena, "backObject", back.transform);
                setup?.Invoke(arena);
            });
        }

        /// <summary>The main camera with the follow script, as every match scene holds it.</summary>
        protected static PlayerCameraController BuildCamera()
        {
            return Build<PlayerCameraController>("Main Camera", c =>
            {
                c.gameObject.tag = "MainCamera";
                c.gameObject.AddComponent<Camera>();
            });
        }

        /// <summary>A spawner as the arena scenes hold it: a 5 x 5 grid of direction cells over the arena and four spawn circles.</summary>
        protected static TSpawner ArenaSpawner<TSpawner>(Action<TSpawner> setup = null) where TSpawner : Spawner
        {
            return Build<TSpawner>("Spawner", spawner =>
            {
                Type rowType = typeof(Spawner).GetNestedType("ArrayHelper", BindingFlags.NonPublic);
                Array rows = Array.CreateInstance(rowType, 5);
                for (int i = 0; i < 5; i++)
                {
                    object row = Activator.CreateInstance(rowType);
                    rowType.GetField("points").SetValue(row, Enumerable.Range(0, 5).Select(j => new Spawner.DirectionPoint
                    {
                        center = new Vector2(-40 + 20 * i, -40 + 20 * j),
                        size = new Vector2(20, 20),
                        chance = 1
                    }).ToArray());
                    rows.SetValue(row, i);
                }

                Set(spawner, "points", rows);
                Set(spawner, "spawns", Circles(new Vector2(-30, -30), new Vector2(30, -30), new Vector2(30, 30), new Vector2(-30, 30)));
                setup?.Invoke(spawner);
            });
        }

        /// <summary>The team spawner of the team arenas: one spawn list per team, each in its own corner.</summary>
        protected static SpawnerTeam TeamSpawner()
        {
            return ArenaSpawner<SpawnerTeam>(spawner =>
            {
                Type listType = typeof(SpawnerTeam).GetNestedType("TeamSpawners", BindingFlags.NonPublic);
                Array lists = Array.CreateInstance(listType, 4);
                for (int i = 0; i < 4; i++)
                {
                    object list = Activator.CreateInstance(listType);
                    var corner = new Vector2(i % 2 == 0 ? -30 : 30, i < 2 ? -30 : 30);
                    listType.GetField("points").SetValue(list, Circles(corner, corner * 0.5f));
                    lists.SetValue(list, i);
                }

                Set(spawner, "teamSpaners", lists);
            });
        }

        protected static Spawner.SpawnPoint[] Circles(params Vector2[] centers)
        {
            return centers.Select(c => new Spawner.SpawnPoint { center = c, radius = 3 }).ToArray();
        }

        /// <summary>Runs frames until the arena says the game runs (after its fake lobby wait).</summary>
        protected static void RunUntilMatchStarts()
        {
            Assert.True(Host.RunUntil(() => ArenaHelper.IsGameRun && BasePlayer.localPlayer != null, 1000), string.Join("\n", Host.Log));
        }

        /// <summary>The victim's body touches the killer's weapon, as the engine reports it to the body's trigger relay.</summary>
        protected static void Hit(BasePlayer victim, BasePlayer killer)
        {
            Collider2D weapon = killer.HeadTransform.GetComponentsInChildren<CircleCollider2D>().First(c => c.gameObject.layer == LayerMask.NameToLayer("Weapon"));
            Host.SendMessage(victim.HeadTransform.gameObject, "OnTriggerEnter2D", weapon);
        }

        /// <summary>Runs until nobody blinks any more after a spawn.</summary>
        protected static void RunUntilMortal()
        {
            Assert.True(Host.RunUntil(() => Players.All(p => !p.IsImmortal || p.isDead), 500));
        }

        /// <summary>A copy of a brain that looks every 0.1 s and reacts at once to anyone in any band.</summary>
        protected static LocationSettings SharpBrain(LocationSettings brain)
        {
            LocationSettings sharp = JsonUtility.FromJson<LocationSettings>(JsonUtility.ToJson(brain));
            sharp.findEnemyTime = 0.1f;
            sharp.firstChanceToReact = sharp.secondChanceToReact = sharp.miniChanceToReact = 1;
            sharp.firstReactionMin = sharp.firstReactionMax = sharp.secondReactionMin = sharp.secondReactionMax = sharp.miniReactionMin = sharp.miniReactionMax = 0;
            return sharp;
        }

        protected static void AssertNoErrors()
        {
            string errors = string.Join("\n", Host.Log.Where(line => line.StartsWith("Exception") || line.StartsWith("Error")));
            Assert.True(errors.Length == 0, errors);
        }

        protected static void AssertCharactersFromDatabase()
        {
            Assert.All(Players, p => Assert.True(CharacterDatabase.Database.idToChar.ContainsKey(p.PlayerInfo.characterId)));
        }

        protected static T Child<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Builds a prefab inactive, lets setup fill it, and registers it under its Resources path.</summary>
        protected static T Prefab<T>(string path, Action<T> setup = null, bool ui = false) where T : Component
        {
            var go = new GameObject(path.Split('/').Last());
            go.SetActive(false);
            if (ui)
            {
                go.AddComponent<RectTransform>();
            }

            T component = go.GetComponent<T>() ?? go.AddComponent<T>();
            setup?.Invoke(component);
            Host.RegisterPrefab(path, go);
            return component;
        }

        private static void ScoreRows(ScorePanel panel)
        {
            Set(panel, "stars", Ui<Text>("Stars", panel.transform));
            Set(panel, "level", Ui<Text>("Level", panel.transform));
            Set(panel, "names", Enumerable.Range(0, 5).Select(i => Ui<Text>("Name" + i, panel.transform)).ToArray());
            Set(panel, "scores", Enumerable.Range(0, 5).Select(i => Ui<Text>("Score" + i, panel.transform)).ToArray());
        }

        /// <summary>
        /// The end panel a mode's scene holds, under the canvas: the fields every panel has, then each further label,
        /// image, object or list of them the panel names.
        /// </summary>
        protected static T ModePanel<T>() where T : Io.UI.EndGame.BaseEndGame
        {
            return Build<T>(typeof(T).Name, panel =>
            {
                panel.gameObject.AddComponent<RectTransform>();
                EndPanelFields(panel);
                for (Type type = typeof(T); type != typeof(Io.UI.EndGame.BaseEndGame); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(panel) == null && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                        {
                            field.SetValue(panel, Part(field.FieldType, field.Name, panel.transform));
                        }
                    }
                }
            }, GameObject.Find("Canvas").transform);
        }

        private static object Part(Type type, string name, Transform parent)
        {
            if (type.IsArray)
            {
                Array parts = Array.CreateInstance(type.GetElementType(), 4);
                for (int i = 0; i < parts.Length; i++)
                {
                    parts.SetValue(Part(type.GetElementType(), name + i, parent), i);
                }

                return parts;
            }

            if (type == typeof(GameObject))
            {
                return Ui<RectTransform>(name, parent).gameObject;
            }

            if (type == typeof(Sprite))
            {
                return Resources.Load<Sprite>("UI/" + name);
            }

            return typeof(Component).IsAssignableFrom(type) ? Ui<RectTransform>(name, parent).gameObject.AddComponent(type) : null;
        }

        private SpriteRenderer Sprite(Component on)
        {
            SpriteRenderer renderer = on.gameObject.AddComponent<SpriteRenderer>();
            renderer.sharedMaterial = material;
            return renderer;
        }
    }
}
