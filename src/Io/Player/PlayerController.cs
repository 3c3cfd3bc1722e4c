/*
 * Drives a player avatar, reading input and moving the camera only when ControllLocal is set. It
 * counts per-life stars, score, bubble pickups and kills, and reports them to the current arena.
 * Start links the camera to the body and spawns it with a fresh hue. WasKillBy builds the
 * end-of-life statistic, asks the arena whether to respawn, then zeroes the counters. Score also
 * serves as weapon level. Network speed-up events, subscribed in Start and removed in OnDestroy,
 * halt the body and may kill the local player by its nearest rival.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.CrossPlatformInput;
using Io.Helpers;
using Io.Location;
using Io.Location.Arenas;
using Io.Network;
using Io.Player.Bot;
using Io.Player.Properies;
using Io.Sounds;
using Io.UI;
using UnityEngine;
using SaveSystem = Io.Helpers.SaveSystem;

namespace Io.Player
{
    public sealed class PlayerController : BasePlayer
    {
        private int startLevel;
        /// <summary>
        /// Start time of the current life, reset by Init(true); liveTime and rented play time are
        /// measured from it.
        /// </summary>
        private float startTime;
        private int bubble1Count;
        private int bubble3Count;
        /// <summary>
        /// Kill count per victim nickname for the current life; WasKillBy swaps in a new
        /// dictionary.
        /// </summary>
        private Dictionary<string, int> killedPlayers = new Dictionary<string, int>();
        /// <summary>
        /// The empty default handlers let the events be raised even when nothing has subscribed.
        /// </summary>
        public static event Action OnLocalPlayerDead = () => { };
        public static event Action<int> OnLocalPlayerGetLevel = (a) => { };

        public int Stars { get; protected set; }
        public override int Score { get; set; }
        public override int StartLevel
        {
            get => startLevel;
            set => startLevel = value;
        }

        protected override void Start()
        {
            if (ControllLocal)
            {
                // The saved start level is added with `+=`, so it adds to any value already set
                // through the StartLevel setter.
                startLevel += SaveSystem.Saver.GetCurrenetSave().startLevel;
                localPlayer = this;
            }

            base.Start();

            if (ControllLocal)
            {
                SetMaterial(fadeMaterialCopy, fadeWeaponMaterialCopy);
                PlayerCameraController.playerCameraController.player = rigidbody2D.transform;
                PlayerCameraController.playerCameraController.MoveInstant();
                ArenaHelper.currentArena.ReportScore(PlayerInfo, Score);
                startTime = Time.time;
                startTime = Time.time;
                Init(true, true, Spawner.Current.GetRandomSpawnPoint(PlayerInfo, true), UnityEngine.Random.Range(0, 360));
                // Init has just moved the body to the spawn point, so the camera is snapped again
                // to land on it.
                PlayerCameraController.playerCameraController.MoveInstant();

                // In KillTheKing the team flag is shown on respawn only while the crown object is
                // inactive.
                if (ArenaHelper.currentMode == Mode.KillTheKing)
                {
                    if (!crown.gameObject.activeSelf)
                    {
                        teamFlag.OnCurrentRespawn();
                    }
                }
                else
                {
                    teamFlag.OnCurrentRespawn();
                }
                StartCoroutine(SetImmortal());
            }

            ArenaHelper.currentArena.ReportStars(Stars);
            visualStatus.SetVisible();

            // These subscriptions are static events, so OnDestroy must remove them.
            InternetStatusManager.BeforeSpeedUp += InternetStatusManagerOnBeforeSpeedUp;
            InternetStatusManager.AfterSpeedUp += InternetStatusManagerOnAfterSpeedUp;
        }

        public override void AddStars(int starCount)
        {
            Stars += starCount;
            ArenaHelper.currentArena.ReportStars(Stars);
        }

        public void AddStarsBubble(int starCount, bool isBubble1)
        {
            Stars += starCount;
            ArenaHelper.currentArena.ReportStars(Stars);
            if (isBubble1) bubble1Count++; else bubble3Count++;
        }

        public void KillBot(string nickName)
        {
            if (killedPlayers.ContainsKey(nickName))
            {
                // Repeat kills of one nickname increment its entry, so killing "A" twice stores A
                // → 2.
                killedPlayers[nickName]++;
            }
            else
            {
                killedPlayers.Add(nickName, 1);
            }
        }

        public override void LostEnemy()
        {

        }

        public BaseEndGameStatistic GetEndGameStatistic()
        {
            // Rented characters accumulate play time; WasKillBy has already added the span of a
            // life that ended in death.
            if (SaveSystem.Saver.GetCurrenetSave().rentCharacter != null && !isDead)
            {
                SaveSystem.Saver.GetCurrenetSave().rentCharacter.played += Time.time - startTime;
            }
            return new BaseEndGameStatistic()
            {
                stars = this.Stars,
                score = this.Score,
                killer = null,
                kills = killedPlayers,
                liveTime = Time.time - startTime,
                ballon1 = bubble1Count,
                ballon3 = bubble3Count
            };
        }

        /// <summary>
        /// When `doInit` is true, this restarts the life timer and rolls a new hue before the base
        /// initialisation runs. The materials take the absolute hue. The particle gradients are
        /// shifted only by the change from the previous hue, so with lastHUE 0.3 and a new HUE of
        /// 0.5 they shift by 0.2.
        /// </summary>
        protected override void Init(bool doInit, bool showEffect = true, Vector2? position = null, float? rotation = null)
        {
            if (doInit)
            {
                startTime = Time.time;
                lastHUE = HUE;
                HUE = ColorHelper.GetRandomColor();
                defaultMaterialCopy.SetFloat("_HueShift", HUE);
                fadeMaterialCopy.SetFloat("_HueShift", HUE);

                defaultWeaponMaterialCopy.SetFloat("_HueShift", HUE);
                fadeWeaponMaterialCopy.SetFloat("_HueShift", HUE);

                foreach (var item in particles)
                {
                    var main = item.main;
                    main.startColor = ColorHelper.ConvertMinMaxGradient(main.startColor, HUE - lastHUE);

                    var colorOverLifetime = item.colorOverLifetime;
                    colorOverLifetime.color = ColorHelper.ConvertMinMaxGradient(colorOverLifetime.color, HUE - lastHUE);
                }
            }
            base.Init(doInit, showEffect, position, rotation);
        }

        public override void UpdateWeapon(bool increaseScore)
        {
            if (increaseScore)
            {
                // Score doubles as the weapon level: each increase raises the event and grows the
                // weapons.
                Score++;
                OnLocalPlayerGetLevel(Score);
            }
            ArenaHelper.currentArena.ReportScore(PlayerInfo, Score);
            int currentScore = this.Score;
            // The weapon length comes from the score, and every entry of weaponTransforms is
            // resized to it.
            int currentWeaponLength = WeaponHelper.GetCurrentLenghtForPlayer(currentScore);

            for (int i = 0; i < weaponTransforms.Length; i++)
            {
                IncreaseWeapon(i, currentWeaponLength);
            }
        }

        protected override void WasKillBy(BasePlayer killer)
        {
            // The kill is reported first. The revenge flag goes to the killer outside KillTheKing,
            // and rented play time is credited before the statistic is built.
            ArenaHelper.currentArena.ReportStatus(PlayerInfo, false);
            var doNormalRespawn = true;
            if (ArenaHelper.currentMode != Mode.KillTheKing)
            {
                killer.revengeFlag.ToggleOn();
            }
            if (SaveSystem.Saver.GetCurrenetSave().rentCharacter != null)
            {
                SaveSystem.Saver.GetCurrenetSave().rentCharacter.played += Time.time - startTime;
            }

            // The snapshot holds this life's counters before the reset at the end of the method.
            // `wasTop` records whether this player was the top player at the moment of death.
            BaseEndGameStatistic endGameStats = new BaseEndGameStatistic()
            {
                stars = this.Stars,
                score = this.Score,
                killer = killer.PlayerInfo.name,
                kills = killedPlayers,
                liveTime = Time.time - startTime,
                ballon1 = bubble1Count,
                ballon3 = bubble3Count,
                wasTop = topPlayer == this
            };

            // A killer that is not a BotController is never in waitingForPlayerDeath.
            if (BotController.waitingForPlayerDeath.Contains(killer as BotController) && ArenaHelper.currentMode != Mode.KillTheKing)
            {
                // Clearing doNormalRespawn skips the respawn below, so only the revenge path
                // calculates respawn here.
                doNormalRespawn = false;
                BotController.waitingForPlayerDeath.Remove((BotController)killer);

                // The statistic keeps the current dictionary object; the end of this method swaps
                // in a new one rather than clearing, so the stats passed on are not emptied.
                endGameStats.kills = killedPlayers;

                // Respawn is asked for only after the "Vengeance" animation completes. The
                // callback passes `false` as the last argument, and it also requires IsGameRun
                // before respawning.
                AnimationUI.Play("Vengeance", () =>
                {
                    ArenaHelper.currentArena.CalculateRespawn(PlayerInfo, endGameStats, (respawn, changeName) =>
                    {
                        if (respawn && ArenaHelper.IsGameRun)
                        {
                            var pos = Spawner.Current.GetRandomSpawnPoint(PlayerInfo, false);
                            float rotation = UnityEngine.Random.Range(0, 360);
                            Init(true, true, pos, rotation);
                            PlayerCameraController.playerCameraController.MoveInstant();
                        }
                        else
                        {
                            // When no respawn is granted, the object is destroyed after 3 seconds,
                            // which runs OnDestroy and reports the exit.
                            Destroy(gameObject, 3f);
                        }
                    }, false);
                });

            }

            if (doNormalRespawn)
            {
                // The ordinary path passes `true` as the last argument and respawns whenever the
                // arena allows, without checking IsGameRun.
                ArenaHelper.currentArena.CalculateRespawn(PlayerInfo, endGameStats, (respawn, changeName) =>
                {
                    if (respawn)
                    {
                        var pos = Spawner.Current.GetRandomSpawnPoint(PlayerInfo, false);
                        float rotation = UnityEngine.Random.Range(0, 360);
                        Init(true, true, pos, rotation);
                        PlayerCameraController.playerCameraController.MoveInstant();
                    }
                    else
                    {
                        Destroy(gameObject, 3f);
                    }
                }, true);
            }

            if (BasePlayer.localPlayer == this)
            {
                OnLocalPlayerDead();
            }
            killedPlayers = new Dictionary<string, int>();

            // Counters are reset and the zero score is reported, so the HUD shows a fresh life.
            // The respawn callbacks read none of these fields.
            Stars = 0;
            Score = 0;
            OnLocalPlayerGetLevel(Score);
            bubble1Count = 0;
            bubble3Count = 0;
            ArenaHelper.currentArena.ReportStars(Stars);
            ArenaHelper.currentArena.ReportScore(PlayerInfo, Score);
            // Init(false) skips the hue and timer work in this class and passes doInit false to
            // the base.
            Init(false);
        }



        protected override void Update()
        {
            // The G key shifts the life start back 100 seconds, which adds 100 to liveTime and to
            // rented play time. It runs before the game-running check.
            if (Input.GetKeyDown(KeyCode.G))
            {
                startTime -= 100;
            }
            if (!ArenaHelper.IsGameRun) return;
            if (IsAnimated) return;
            base.Update();
            if (ControllLocal)
            {
                movement = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));
                var beforeSprint = isSprint;

                UpdateSprint(CrossPlatformInputManager.GetButtonDown("Sprint"));
                // After Normalize the input has length 1, or 0 when there is no input. The `<=
                // 0.5f` check below therefore fires only when there is no input.
                movement.Normalize();
                ShiftButton.instance.UpdateFill(sprintFill);
                if (isSprint)
                {
                    // The sprint sound plays only on the frame the sprint switches on.
                    if (beforeSprint != isSprint && ControllLocal)
                    {
                        SoundManager.Play(SoundType.OnSprint);
                    }
                    if (movement.sqrMagnitude <= 0.5f)
                    {
                        // While sprinting with no input, the player keeps moving along its facing
                        // direction.
                        movement = rigidbody2D.transform.up;
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            // The arena is told of the exit, and the static event handlers are removed so they no
            // longer reach this destroyed object.
            ArenaHelper.currentArena.PlayerExit(PlayerInfo);
            allPlayers.Remove(this);
            InternetStatusManager.BeforeSpeedUp -= InternetStatusManagerOnBeforeSpeedUp;
            InternetStatusManager.AfterSpeedUp -= InternetStatusManagerOnAfterSpeedUp;
        }

        public void StopPlayer()
        {
            movement = Vector2.zero;
            // Velocity is written only for Dynamic bodies. Clearing `movement` covers the others.
            if (rigidbody2D.bodyType == RigidbodyType2D.Dynamic)
            {
                rigidbody2D.velocity = Vector2.zero;
                rigidbody2D.angularVelocity = 0f;
            }
        }

        #region Instant kill if network speedUp
        private void InternetStatusManagerOnBeforeSpeedUp(float time)
        {
            StopPlayer();
        }

        private void InternetStatusManagerOnAfterSpeedUp(float time)
        {
            // Nothing happens while the player is immortal. Outside KillTheKing the kill chance is
            // (time + 10) / 30, so time 5 gives 0.5 and time 20 or more always kills. In
            // KillTheKing the top player is always killed. Anyone else is killed with chance
            // `(time / 10) * 10`, which equals time, so time 0.3 gives 0.3 and time 1 or more
            // always kills.
            if (!IsImmortal)
            {
                if (UnityEngine.Random.value < (time + 10) / 30.0f && ArenaHelper.currentMode != Mode.KillTheKing || (ArenaHelper.currentArena != null && ArenaHelper.currentMode == Mode.KillTheKing && (BasePlayer.topPlayer == BasePlayer.localPlayer || (BasePlayer.topPlayer != BasePlayer.localPlayer && UnityEngine.Random.value < (time / 10.0f) * 10))))
                {
                    BasePlayer nearestPlayer = null;
                    if (ArenaHelper.currentArena is TeamArena)
                    {
                        // In a team arena the rival is the closest player on another team;
                        // otherwise it is the closest player other than the local one. The kill is
                        // applied to BasePlayer.localPlayer, and nothing happens if no candidate
                        // exists.
                        nearestPlayer = BasePlayer.allPlayers.Where(k => !(k.PlayerInfo.team == BasePlayer.localPlayer.PlayerInfo.team)).OrderBy(k => Vector2.Distance(k.Position, BasePlayer.localPlayer.Position)).FirstOrDefault();
                    }
                    else
                    {
                        nearestPlayer = BasePlayer.allPlayers.Where(k => BasePlayer.localPlayer != k).OrderBy(k => Vector2.Distance(k.Position, BasePlayer.localPlayer.Position)).FirstOrDefault();
                    }
                    if (nearestPlayer != null)
                    {
                        BasePlayer.localPlayer.DoKillBy(nearestPlayer);
                    }
                }
            }
        }
        #endregion

    }
}
