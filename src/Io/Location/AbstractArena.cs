/*
 * Runs one match in an arena scene. The Start coroutine checks connectivity and a start gate,
 * loads Settings, and creates the respawn, score and AI managers. It then shows a lobby-style wait
 * on the loading panel, spawns the local player and the bots, sets IsGameRun and may begin
 * shrinking the arena. Subclasses pick the manager types through the generic parameters and supply
 * SetScene and GetRandomEnemie. Score, death, star and exit reports go to the score manager, and
 * respawns go to the respawn manager. The arena registers itself as ArenaHelper.currentArena and
 * subscribes to InternetStatusManager events, which OnDestroy detaches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Io.Ads;
using Io.Helpers;
using Io.Location.AI;
using Io.Location.Arenas;
using Io.Location.Respawns;
using Io.Location.Scores;
using Io.Network;
using Io.Player;
using Io.Player.Bot;
using Io.Player.Properies;
using Io.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using SaveSystem = Io.Helpers.SaveSystem;

namespace Io.Location
{
    /// <summary>
    /// TAi needs a parameterless constructor because Start builds it with new. The respawn and
    /// score managers are found in the scene or created as components.
    /// </summary>
    public abstract class AbstractArena<TRespawn, TScore, TAi> : MonoBehaviour, IArena
        where TRespawn : BaseRespawnManager
        where TScore : BaseScoreManager
        where TAi : BaseAiSettingsController, new()
    {
        private bool isGameRun;
        private bool isGameEnd;
        /// <summary>
        /// When true, Start ends by calling StartMinimaze.
        /// </summary>
        [SerializeField]
        protected bool decriseSize;
        /// <summary>
        /// Overwritten from Settings.playerCount in Start. It sets how many bots CreateAllPlayer
        /// spawns and how many names are requested.
        /// </summary>
        [SerializeField]
        protected int botCount;
        [SerializeField]
        protected PlayerProperties botProperties;
        [SerializeField]
        protected PlayerProperties playerProp;
        [SerializeField]
        protected NetworkPlayerProperties networkPlayerProperties;
        [SerializeField]
        protected Transform backObject;
        /// <summary>
        /// Scale the back object shrinks to, reached after timeToMimimize seconds.
        /// </summary>
        [SerializeField]
        protected float minSize = 33;
        [SerializeField]
        protected float timeToMimimize = 30;
        [SerializeField]
        protected Vector2 waitingTime = new Vector2(3, 10);
        [SerializeField]
        protected AnimationCurve levelChance = new AnimationCurve(
            new Keyframe(0, 1),
            new Keyframe(80, 1),
            new Keyframe(92, 2),
            new Keyframe(97, 3),
            new Keyframe(99, 4),
            new Keyframe(101, 5),
            new Keyframe(150, 5)
        );
        protected TRespawn respawn;
        protected TScore scoreManager;
        protected TAi aiManager;
        /// <summary>
        /// Bot names fetched in Start and indexed by currentBot in CreateBot, which advances the
        /// index after each bot.
        /// </summary>
        protected string[] names;
        protected int currentBot;
        /// <summary>
        /// Next number handed to a bot; starting at 1, bots are numbered 1, 2, 3 in creation order.
        /// </summary>
        protected int currentNumber = 1;
        /// <summary>
        /// Set only while the base CreateAllPlayer runs. CreateBot reads it for each bot's
        /// character and brain settings, so a bot created outside that call needs it set first.
        /// </summary>
        protected CharacterCreatorHelper characterCreatorHelper;
        /// <summary>
        /// Names passed in as Enemie level arguments; a bot given one of these names can start with
        /// a higher score.
        /// </summary>
        private List<string> enemies = new List<string>();

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event Action GameRunChange = () => { };
        public event Action GameEndChange = () => { };
        private bool isMinimazing;
        /// <summary>
        /// Current size relative to the size when shrinking began, (1, 1) before any shrink.
        /// ArenaHelper.TransformPoint scales positions by it.
        /// </summary>
        public Vector2 CurrentArenaSizePercent { get; protected set; }
        /// <summary>
        /// Half of the back object's scale on each axis, so a scale of 100 gives (50, 50); used as
        /// half-extents around the origin.
        /// </summary>
        public Vector2 CurrentArenaSize { get; protected set; }
        public virtual int BotCount => botCount;
        public virtual int LeftBotCount => botCount;
        /// <summary>
        /// When true, CreateBot places bots relative to the player's position; otherwise it uses a
        /// spawn point.
        /// </summary>
        public virtual bool SpawnRandom => true;
        public LocationSettings Settings { get; protected set; }

        public bool IsGameRun
        {
            get
            {
                return isGameRun;
            }
            // Raises GameRunChange on every assignment, even when the value does not change.
            protected set
            {
                isGameRun = value;
                GameRunChange();
            }
        }

        public bool IsGameEnd
        {
            get
            {
                return isGameEnd;
            }
            // The field is written before GameEndChange fires, so handlers that read IsGameEnd
            // see the new value.
            protected set
            {
                isGameEnd = value;
                GameEndChange();
            }
        }

        /// <summary>
        /// Number of names Start requests from NetworkName.GetNames; by then botCount equals
        /// Settings.playerCount.
        /// </summary>
        protected virtual int requireNames
        {
            get
            {
                return botCount;
            }
        }

        public abstract BasePlayerInfo GetRandomEnemie(int team);

        protected virtual IEnumerator Start()
        {
            // With no connection, any arena other than the offline, bubbles and tutorial ones is
            // handled as a disconnect. That leaves IsGameRun false, and startup stops.
            if (!InternetStatusManager.IsAnyConnectionWay && !(this is OfflineArena) && !(this is Assets.Scripts.Location.Arenas.BubblesArena) && !(this is Assets.Scripts.Location.Arenas.TutorialArena))
            {
                GameManagerOnOnConnectionChanges(InternetStatusManager.InternetStatus.Disconected);
                yield break;
            }

            AdsManager.Instance.HideBanner();

            InternetStatusManager.StopSpeedUp();
            GC.Collect();
            Resources.UnloadUnusedAssets();

            // The arena must be registered before SetCurrentMode, which derives the mode from
            // currentArena's class, and before anything reads ArenaHelper.Settings.
            IsGameRun = false;
            ArenaHelper.currentArena = this;
            ArenaHelper.SetCurrentMode();
            // LoadSettings returns false after sending the game to the tutorial scene.
            if (!LoadSettings())
            {
                yield break;
            }

            PlayerCameraController.playerCameraController.SetSize(Settings.cameraSize);

            botCount = Settings.playerCount;

            // Picks the earned-star count by arena class: SimpleArena uses the simple count,
            // TeamArena the team count, and any other class the death-match count.
            var eanedStars = this is SimpleArena ? SaveSystem.Saver.GetCurrenetSave().endGameSave.earnedStarsSimple : this is TeamArena ? SaveSystem.Saver.GetCurrenetSave().endGameSave.earnedStarsTeam : SaveSystem.Saver.GetCurrenetSave().endGameSave.earnedStarsDeath;
            // Bubbles and tutorial arenas skip this gate. If IsCanStart refuses, startup stops
            // with the loading panel hidden. The callback, when invoked, reloads this scene with
            // the same Settings queued as a level argument.
            if (!(this is Assets.Scripts.Location.Arenas.BubblesArena) && !(this is Assets.Scripts.Location.Arenas.TutorialArena) && !UI.EndGame.BaseEndGame.IsCanStart(() =>
            {
                GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, Settings);
                LoadingPanel.Instance.Show();
                SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
            }, eanedStars))
            {
                if (LoadingPanel.Instance.CurrentState)
                {
                    LoadingPanel.Instance.Show(false);
                }
                yield break;
            }
            if (!LoadingPanel.Instance.CurrentState)
            {
                LoadingPanel.Instance.Show();
            }

            botCount = Settings.playerCount;

            respawn = DynamicCreatedComponent.FoundOrCreate<TRespawn>();
            respawn.Init(networkPlayerProperties, botProperties);
            scoreManager = DynamicCreatedComponent.FoundOrCreate<TScore>();
            aiManager = new TAi();
            aiManager.Init(botProperties, scoreManager);
            CurrentArenaSize = new Vector2(backObject.localScale.x / 2, backObject.localScale.y / 2);
            CurrentArenaSizePercent = new Vector2(1, 1);

            names = NetworkName.GetNames(requireNames, enemies, ArenaHelper.isSpawningNewArena);
            if (CharacterDatabase.levelToChar == null)
            {
                CharacterDatabase.CreateLevelToChar();
            }

            // AfterSpeedUpWhenLoading is attached only for the wait below and is removed right
            // after it.
            InternetStatusManager.OnStatusChanged += GameManagerOnOnConnectionChanges;
            InternetStatusManager.AfterSpeedUp += InternetStatusManagerOnAfterSpeedUp;
            InternetStatusManager.AfterSpeedUp += AfterSpeedUpWhenLoading;
            if (!(this is Assets.Scripts.Location.Arenas.BubblesArena) && !(this is Assets.Scripts.Location.Arenas.TutorialArena) && !(this is DuelArena))
            {
                if (!(this is SimpleArena) && !(this is KillTheKingArena) && !(this is OfflineArena))
                {
                    // Lobby fill-up: the counter starts at a random value below 90% of BotCount
                    // and climbs by 1 to 4 every 0.2 to 1 seconds, clamped to BotCount. With 20
                    // bots it starts in 0..17, for example 15, then might go to 18 and then 20.
                    // With no bots the loop does not run.
                    var curPlayers = UnityEngine.Random.Range(0, (int) (this.BotCount * 0.9f));
                    while (curPlayers < this.BotCount)
                    {
                        curPlayers += UnityEngine.Random.Range(1, 5);
                        if (curPlayers > this.BotCount)
                        {
                            curPlayers = this.BotCount;
                        }

                        LoadingPanel.Instance.ShowPlayers(curPlayers, this.BotCount);

                        yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 1f));
                    }
                }
                else
                {
                    // Simple, kill-the-king and offline arenas wait a flat 2 to 5 seconds, scaled
                    // by 0.7 for a DeathMatchArena.
                    yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f) * (this is DeathMatchArena ? 0.7f : 1f));
                }
            }
            else
            {
                // Bubbles, tutorial and duel arenas wait one frame only.
                yield return null;
            }

            InternetStatusManager.AfterSpeedUp -= AfterSpeedUpWhenLoading;

            CreateAllPlayer();
            if (!(this is DuelArena))
            {
                // Gives 1 to 3 bots the level-100 settings, which GetSettingsForCurrent clamps to
                // the last entry of the mode's list. Each pick is drawn from startPos up to
                // startPos plus a span of allPlayersCount / picks, so picks move forward and may
                // repeat. Because each step adds less than the span, the index stays below
                // allPlayersCount. With 21 players and 3 picks the span is 7: the first pick is in
                // 0..6, say 5, the next in 5..11, and so on. A pick that lands on the local player
                // is skipped.
                var allPlayersCount = BasePlayer.allPlayers.Count;
                var countOfBrainedPlayers = UnityEngine.Random.Range(1, 4);
                var startPos = 0;
                for (var i = 0; i < countOfBrainedPlayers; i++)
                {
                    startPos = UnityEngine.Random.Range(startPos, startPos + allPlayersCount / countOfBrainedPlayers);
                    var playerController = BasePlayer.allPlayers[startPos] as BotController;
                    if (playerController != null)
                    {
                        playerController.SetBrain(ArenaHelper.GetSettingsForCurrent(100, false));
                    }
                }
            }

            // IsGameRun is set only after one more frame with the loading panel hidden. The shrink
            // starts after that, because MinimazeBack stops as soon as IsGameRun is false.
            LoadingPanel.Instance.Show(false);
            yield return null;
            this.IsGameRun = true;
            if (decriseSize)
            {
                StartMinimaze();
            }
        }

        /// <summary>
        /// Fires only when a speed-up completes during the loading wait: it detaches itself, ends
        /// the current arena and loads build index 1. If any step throws, the exception is logged
        /// and build index 0 is loaded instead.
        /// </summary>
        private void AfterSpeedUpWhenLoading(float time)
        {
            try
            {
                InternetStatusManager.AfterSpeedUp -= AfterSpeedUpWhenLoading;
                if (ArenaHelper.currentArena != null)
                {
                    ArenaHelper.currentArena.EndGame();
                }

                SceneManager.LoadSceneAsync(1);
                LoadingPanel.Instance.Show();
            }
            catch (Exception e)
            {
                Debug.Log($"Catch: {e.Message}{Environment.NewLine}{e.StackTrace}");
                SceneManager.LoadSceneAsync(0);
            }
        }

        public virtual PlayerController CreatePlayer(BasePlayerInfo playerInfo)
        {
            // Spawns the local player at a spawn point with a random rotation about Z between 0
            // and 360 degrees.
            var playerGameObject = Instantiate(Resources.Load<GameObject>("Prefabs/Players/PlayerTail"), Spawner.Current.GetRandomSpawnPoint(playerInfo), Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)));
            var playerController = playerGameObject.GetComponent<PlayerController>();
            playerController.SetLocalPlayer();

            // The name falls back to a fixed default when PlayerPrefs has no PlayerName key.
            var playerName = "Pixel SwordFish";
            if (PlayerPrefs.HasKey("PlayerName"))
            {
                playerName = PlayerPrefs.GetString("PlayerName");
            }
            // A rented character, when the save has one, takes precedence over the saved current
            // character.
            var rentChar = SaveSystem.Saver.GetCurrenetSave().GetRentChar();
            playerInfo.characterId = rentChar == null ? SaveSystem.Saver.GetCurrenetSave().currentCharacter : rentChar.characterId;
            playerInfo.name = playerName;
            playerInfo.startLive = Time.time;
            playerController.SetPlayerInfo(playerInfo);
            scoreManager.AddPlayer(playerInfo);
            // SetScene runs on every creation, and CalculateRespawn calls it again on each
            // local-player respawn.
            this.SetScene();
            return playerController;
        }

        public virtual BotController CreateBot(BasePlayerInfo playerInfo, Vector2 playerPosition)
        {
            Vector2 position;
            if (SpawnRandom)
            {
                position = Spawner.Current.GetRandomDirectionPointToSpawn(playerPosition);
            }
            else
            {
                position = Spawner.Current.GetRandomSpawnPoint(playerInfo, false);
            }

            var botGameObject = Instantiate(Resources.Load<GameObject>("Prefabs/Bots/PlayerBotTail"), position, Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)));
            var botController = botGameObject.GetComponent<BotController>();
            // Takes the next fetched name; a null or empty one is replaced by a fixed default.
            playerInfo.name = names[currentBot];
            playerInfo.startLive = Time.time;
            if (string.IsNullOrEmpty(playerInfo.name))
            {
                playerInfo.name = "Pixel Sword Fish";
            }

            // Set when the name contains any Arabic-script character or any letter of Unicode
            // category Lo, such as CJK or Hebrew letters.
            playerInfo.isIero = Regex.Match(playerInfo.name, @"\p{IsArabic}").Success ||
                                Regex.Match(playerInfo.name, @"\p{Lo}").Success;
            playerInfo.number = currentNumber++;
            LocationSettings locationSettings;
            // characterCreatorHelper supplies both the character id for the bot's team and the
            // LocationSettings used as its brain.
            playerInfo.characterId = characterCreatorHelper.GetCharacterId(playerInfo.team, out locationSettings);
            botController.SetPlayerInfo(playerInfo);
            botController.SetBrain(locationSettings);

            // The starting score is an integer in 0..7. For a name listed in enemies it is 0..12
            // with 70% probability.
            botController.Score = UnityEngine.Random.Range(0, 8 + (enemies.Contains(playerInfo.name) ? UnityEngine.Random.value < 0.7f ? 5 : 0 : 0));
            // Two independent integer draws in 0..99 are compared with thresholds that rise with
            // ArenaLevel. StartLevel is 15 below 0.2 + 0.25 × level and 10 below 1 + 0.25 × level.
            // At level 0 only a draw of 0 counts, giving 15; at level 1 a draw of 0 gives 15 and a
            // draw of 1 gives 10.
            var startLevel = UnityEngine.Random.Range(0, 100);
            botController.StartLevel = startLevel < 0.2f + 0.25f * ArenaHelper.Settings.ArenaLevel ? 15 : startLevel < 1f + 0.25f * ArenaHelper.Settings.ArenaLevel ? 10 : 0;
            startLevel = UnityEngine.Random.Range(0, 100);
            // Boost rollback is 4 below 0.1 + 0.025 × level, 2 below 1 + 0.25 × level, and 1
            // otherwise. At level 0 a draw of 0 gives 4; at level 4 a draw of 0 gives 4 and a draw
            // of 1 gives 2.
            botController.boostRollbackModificator = startLevel < 1f + 0.25f * ArenaHelper.Settings.ArenaLevel ? startLevel < 0.1f + 0.025f * ArenaHelper.Settings.ArenaLevel ? 4 : 2 : 1;

            scoreManager.AddPlayer(playerInfo);

            currentBot++;
            return botController;
        }

        public virtual void ReportScore(BasePlayerInfo info, int score)
        {
            scoreManager.ScoreChanged(info, score);
        }

        /// <summary>
        /// Only deaths are forwarded; a report of being alive changes nothing.
        /// </summary>
        public virtual void ReportStatus(BasePlayerInfo info, bool isAlive)
        {
            if (!isAlive)
            {
                scoreManager.RemoveMe(info);
            }
        }

        public virtual void ReportStars(int stars)
        {
            scoreManager.UpdateStars(stars);
        }

        public virtual void CalculateRespawn(BasePlayerInfo info, BaseEndGameStatistic endGameStatistic, Action<bool, bool> onRespawn, bool doInitialDelay)
        {
            // For the local player the callback is wrapped so SetScene runs first and the second
            // flag is always passed as false. Bots respawn through RespawnAi without the statistic
            // or the delay flag.
            if (info.basePlayer is PlayerController)
            {
                var originalOnRespawn = onRespawn;
                onRespawn = (b, n) =>
                {
                    this.SetScene();
                    originalOnRespawn(b, false);
                };
                respawn.RespawnPlayer(onRespawn, info, endGameStatistic, doInitialDelay);
            }
            else
            {
                respawn.RespawnAi(onRespawn, info);
            }
        }

        public virtual bool IsFirstKillSecond(BasePlayerInfo first, BasePlayerInfo second)
        {
            return true;
        }

        protected abstract void SetScene();

        /// <summary>
        /// Creates the local player first so each bot can be placed relative to its position, then
        /// creates botCount bots. The helper made here is dropped afterwards.
        /// </summary>
        protected virtual void CreateAllPlayer()
        {
            characterCreatorHelper = new CharacterCreatorHelper(botCount, 1, 1, false, Settings);

            var playerInfo = new BasePlayerInfo();
            CreatePlayer(playerInfo);
            for (var i = 0; i < botCount; i++)
            {
                var botInfo = new BasePlayerInfo();
                CreateBot(botInfo, playerInfo.basePlayer.Position);
            }
            characterCreatorHelper = null;
        }

        /// <summary>
        /// IsGameRun follows the connection: it is false for any state other than Connected and
        /// true again when the connection returns. Start also calls this directly when there is no
        /// connection at startup.
        /// </summary>
        protected void GameManagerOnOnConnectionChanges(InternetStatusManager.InternetStatus state)
        {
            InternetStatusManager.Instance.OnStatusChangedSpeedUp(state);
            this.IsGameRun = state == InternetStatusManager.InternetStatus.Connected;
        }

        /// <summary>
        /// The AfterSpeedUpWhenLoading handler removes itself once the wait is over; it is detached
        /// here too, for an arena destroyed during the wait.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // aiManager is still null when Start stopped before creating it.
            if (aiManager != null)
            {
                aiManager.Dispose();
            }
            characterCreatorHelper = null;
            InternetStatusManager.OnStatusChanged -= GameManagerOnOnConnectionChanges;
            InternetStatusManager.AfterSpeedUp -= InternetStatusManagerOnAfterSpeedUp;
            InternetStatusManager.AfterSpeedUp -= AfterSpeedUpWhenLoading;
        }

        public virtual void PlayerExit(BasePlayerInfo info)
        {
            scoreManager.RemoveMe(info);
        }

        public virtual bool IsEnemy(BasePlayerInfo self, BasePlayerInfo enemy)
        {
            return aiManager.IsEnemy(self, enemy);
        }

        public void StopGame()
        {
            IsGameRun = false;
        }

        /// <summary>
        /// Stops the game and marks it ended.
        /// </summary>
        public void EndGame()
        {
            IsGameRun = false;
            IsGameEnd = true;
        }

        public void ResumeGame()
        {
            IsGameRun = true;
        }

        /// <summary>
        /// isMinimazing is never cleared, so the shrink starts at most once per arena, even if
        /// MinimazeBack stopped early.
        /// </summary>
        public void StartMinimaze()
        {
            if (!isMinimazing)
            {
                isMinimazing = true;
                StartCoroutine(MinimazeBack());
            }
        }

        /// <summary>
        /// Shrinks the back object linearly from its starting scale to minSize over timeToMimimize
        /// seconds of Time.time, using the x scale for both axes. With a start of 100, a minimum of
        /// 33 and 30 seconds, after 15 seconds the scale is 33 + 67 × 0.5 = 66.5, the percent is
        /// 0.665 and the half-size is 33.25.
        /// </summary>
        protected IEnumerator MinimazeBack()
        {
            var maxScale = backObject.localScale.x;
            var startTime = Time.time;
            while (Time.time - startTime < timeToMimimize)
            {
                backObject.localScale = Vector3.one * (minSize + (maxScale - minSize) * (1f - (Time.time - startTime) / timeToMimimize));
                CurrentArenaSizePercent = new Vector2(backObject.localScale.x / maxScale, backObject.localScale.y / maxScale);
                CurrentArenaSize = new Vector2(backObject.localScale.x / 2, backObject.localScale.y / 2);
                // Stops without snapping to minSize whenever the game is not running.
                if (!IsGameRun)
                {
                    yield break;
                }

                yield return null;
            }
            // After the full duration the scale is set exactly to minSize, since the last frame's
            // value may be slightly above it.
            backObject.localScale = minSize * Vector3.one;
            CurrentArenaSize = new Vector2(backObject.localScale.x / 2, backObject.localScale.y / 2);
            CurrentArenaSizePercent = new Vector2(backObject.localScale.x / maxScale, backObject.localScale.y / maxScale);
        }

        protected virtual bool LoadSettings()
        {
            // When the save still needs the tutorial, the arena's scene name is queued as an
            // argument and the tutorial scene loads instead.
            if (SaveSystem.Saver.GetCurrenetSave().tutorialNeed)
            {
                GameManager.Instance.AddArgument(GameManager.LevelArguments.ArenaName, SceneManager.GetActiveScene().name);
                SceneManager.LoadSceneAsync("Tutorial");
                LoadingPanel.Instance.Show();
                return false;
            }

            // Reads every queued level argument: SettingsNumber sets Settings, Enemie adds a name
            // to enemies, and other keys are ignored here.
            var argument = GameManager.Instance.GetArgument();
            while (argument != null)
            {
                if (argument.Value.Key == GameManager.LevelArguments.SettingsNumber)
                {
                    Settings = (LocationSettings) (argument.Value.Value);
                }
                else if (argument.Value.Key == GameManager.LevelArguments.Enemie)
                {
                    enemies.Add(argument.Value.Value.ToString());
                }
                argument = GameManager.Instance.GetArgument();
            }

            // Without a SettingsNumber argument, the first simple arena's settings are used.
            if (Settings == null)
            {
                Settings = ArenasSettings.Current.simpleArenas[0];
            }

            var arenaInfoPanel = UILayout.GetLayout(UILayout.Layout.ArenaSelect, typeof(UI.Main.ArenaSelect));
            if (arenaInfoPanel != null)
            {
                arenaInfoPanel.GetComponent<UI.Main.ArenaSelect>().Init(Settings);
            }

            return true;
        }

        /// <summary>
        /// After a speed-up, any player outside the rectangle of CurrentArenaSize half-extents
        /// around the origin is pulled back. A line cast from the origin to the player on layer
        /// mask 1 (layer 0 only) moves the head to the first collider hit. A player with no hit on
        /// that line stays where it is.
        /// </summary>
        protected void InternetStatusManagerOnAfterSpeedUp(float time)
        {
            foreach (var bp in BasePlayer.allPlayers)
            {
                if (Mathf.Abs(bp.Position.x) <= ArenaHelper.currentArena.CurrentArenaSize.x && Mathf.Abs(bp.Position.y) <= ArenaHelper.currentArena.CurrentArenaSize.y)
                {
                    continue;
                }

                var hit = Physics2D.Linecast(new Vector2(0, 0), bp.Position, 1);
                if (hit.collider != null)
                {
                    bp.HeadTransform.position = hit.point;
                }
            }
        }
    }
}
