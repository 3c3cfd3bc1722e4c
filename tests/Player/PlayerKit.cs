using System;
using Assets.Scripts.CrossPlatformInput;
using Game.Tests.Matches;
using Io.CrossPlatformInput;
using Io.Location;
using Io.Location.Arenas;
using Io.Network;
using Io.Player;
using Io.Player.Bot.Ai;
using Io.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Player
{
    /// <summary>
    /// A Classic match as the match kit builds it, with the on-screen controls and the player's
    /// own handles: the scoreboard, the sprint button and the follow camera.
    /// </summary>
    public abstract class PlayerTest : MatchTest, IDisposable
    {
        /// <summary>Nothing the test drove may have thrown inside a frame (the host logs it and goes on).</summary>
        public void Dispose()
        {
            AssertNoErrors();
        }

        protected static ScorePanel scorePanel => UnityEngine.Object.FindObjectOfType<ScorePanel>();

        protected static ShiftButton shiftButton => UnityEngine.Object.FindObjectOfType<ShiftButton>();

        protected static PlayerCameraController cameraController => PlayerCameraController.playerCameraController;

        protected static GameObject Child(string name, Transform parent)
        {
            return Child<Transform>(name, parent).gameObject;
        }

        /// <summary>
        /// The Classic match scene, then the match itself: the arena is queued the first Classic
        /// settings with that many bots, and frames run until the fake lobby wait is over.
        /// </summary>
        protected SimpleArena StartMatch(int bots, Func<Spawner> spawner = null)
        {
            LocationSettings settings = JsonUtility.FromJson<LocationSettings>(JsonUtility.ToJson(ArenasSettings.Current.simpleArenas[0]));
            settings.playerCount = bots;
            Choose(settings);
            SimpleArena arena = ArenaScene<SimpleArena>(spawnerKind: spawner);
            Assert.True(Host.RunUntil(() => arena.IsGameRun, 400), "the match did not start");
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
    }
}
