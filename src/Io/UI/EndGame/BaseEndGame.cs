/*
 * Runs the single end-of-round panel. It commits the stars and trophies held in additionalStars
 * and additionalTrophy, moves the player between arenas by trophy count, runs a respawn countdown
 * whose price can fall as it runs, and offers one reward button, pop-ups and buttons to restart or
 * leave. A panel opens in one of two ways: Show runs ShowCorutine to pay out the round and show
 * pop-ups before the buttons appear, while IsCanStart and ShowAfterMenu only reopen it while a
 * stored wait is still running. Both paths share one lazily created instance, the current save and
 * the static timerEnd flag, which Update sets once the wait reaches zero and which OnPlayButton
 * checks. Subclasses build the mode-specific UI through InitUi, SaveLastState and InitUiAfter, and
 * may override the reward calculation.
 */
namespace Io.UI.EndGame {
    using Assets.Scripts.Helpers;
    using DailyRewards;
    using Helpers;
    using Helpers.SaveSystem;
    using Helpers.SaveSystem.Data;
    using JetBrains.Annotations;
    using Location;
    using Location.Arenas;
    using Location.EndGameInfo;
    using Rent;
    using UI.CoinShop;
    using SocialExtentions;
    using Sounds;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    using Ads;
    using Ads.Packages;

    /// <summary>
    /// Keeps one panel per scene: Awake keeps the first instance and destroys any other, and every
    /// static entry point goes through Instance.
    /// </summary>
    public abstract class BaseEndGame : MonoBehaviour {
        /// <summary>
        /// Set by Awake or by the Instance getter. Once the panel is destroyed, Unity's overloaded
        /// == makes this compare equal to null, so the getter builds a new panel.
        /// </summary>
        protected static BaseEndGame instance;

        /// <summary>
        /// Seconds the star and trophy counters take to count up; Update divides the elapsed real
        /// time by it.
        /// </summary>
        [SerializeField] protected float addStarsAnimationTime;

        [SerializeField] protected Text starsCount;
        [SerializeField] protected Text trophyCount;
        [SerializeField] protected Text timerText;
        [SerializeField] protected Image timerImage;
        [SerializeField] protected Button playButton;
        [SerializeField] protected Text restartCost;
        [SerializeField] protected GameObject restartStar;

        [SerializeField] protected AdditionalButton videoButton;
        [SerializeField] protected AdditionalButton inviteButton;
        [SerializeField] protected AdditionalButton shareButton;

        [SerializeField] protected GameObject buyButton;

        /// <summary>
        /// Stars shown before the count-up; Update animates from initialStars to initialStars +
        /// additionalStars.
        /// </summary>
        protected int initialStars;
        protected int additionalStars;

        /// <summary>
        /// Trophy counterpart, read from the trophy track of the current mode: king, smash or the
        /// general one.
        /// </summary>
        protected int initialTrophy;
        protected int additionalTrophy;

        /// <summary>
        /// False while the count-up runs; Update sets it back to true once the totals are reached.
        /// </summary>
        protected bool starsAnimEnd;
        /// <summary>
        /// Real time the current count-up started; reset by ShowCorutine, AddStars and UpdateStars.
        /// </summary>
        protected float startStarsTime;
        /// <summary>
        /// Real time the panel opened; OnBuyNoTimer ignores presses made within one second of it.
        /// </summary>
        protected float openTime;

        protected Save save;
        /// <summary>
        /// Callback run by StartGame. ShowCorutine sets it to onEnd unless CollectStarsAndTrophy
        /// has already replaced it with a scene reload for a new arena.
        /// </summary>
        protected Action action;
        /// <summary>
        /// Static, so the countdown state outlives a single panel and is shared with IsCanStart.
        /// True means play is free, and Update then skips the timer.
        /// </summary>
        protected static bool timerEnd = true;
        /// <summary>
        /// Cleared while a newly unlocked arena is opening, so that OnPlayButton and OnBuyButton do
        /// nothing; ShowArenasNew, Show and ShowAfterMenu set it back.
        /// </summary>
        protected bool isCanPlay = true;

        /// <summary>
        /// True for a death that ends the round; only then are stars and trophies committed and a
        /// new arena chosen.
        /// </summary>
        protected bool realEndGame = false;
        protected RentBanner rentBanner;

        /// <summary>
        /// Cost at the start of the wait; when useStarsDec is set, Update scales it down by the
        /// fraction of the wait still left.
        /// </summary>
        private float initialBuyLifeCost;

        /// <summary>
        /// Called near the end of ShowCorutine, after the timer is set up, with isEndGame true for
        /// a real death.
        /// </summary>
        protected abstract void InitUi(BaseEndGameStatistic statistic, bool isEndGame);
        /// <summary>
        /// Called only by ShowAfterMenu, just before the panel is activated.
        /// </summary>
        protected abstract void InitUiAfter();
        /// <summary>
        /// Called right after InitUi and before the save is written.
        /// </summary>
        protected abstract void SaveLastState(BaseEndGameStatistic statistic, bool isEndGame);

        /// <summary>
        /// Set when either show path starts, and cleared by StartGame, the shop redirect and
        /// OnDestroy. Show passes the previous value on as itWasShown.
        /// </summary>
        public static bool IsNowShowing { get; protected set; }

        protected static BaseEndGame Instance {
            get {
                // Builds the panel on first use. Any Canvas in the scene hosts it; if there is
                // none, the default canvas prefab is created first.
                if (instance == null) {
                    Canvas canvas = (Canvas)FindObjectOfType(typeof(Canvas));
                    if (canvas == null) {
                        canvas = Instantiate(Resources.Load<GameObject>("UIPrefabs/DefaultCanvas"), Vector3.zero, Quaternion.identity).GetComponent<Canvas>();
                    }
                    // If the prefab is active, Instantiate runs Awake on the new panel, which
                    // hides it until a show path activates it.
                    GameObject obj = Instantiate(Resources.Load<GameObject>("UIPrefabs/EndGamePanel"), Vector3.zero, Quaternion.identity, canvas.transform);
                    RectTransform rect = obj.GetComponent<RectTransform>();
                    rect.anchoredPosition = Vector2.zero;
                    instance = obj.GetComponent<EndGamePanel>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns true when play may start at once. Otherwise it reopens the panel with the
        /// remaining wait through ShowAfterMenu and returns false.
        /// </summary>
        public static bool IsCanStart(Action onStart, int earnedStars) {
            instance = Instance;
            instance.save = Saver.GetCurrenetSave();

            // A bought no-timer, or the offline arena scene, skips the wait entirely.
            if (instance.save.noTimer || SceneManager.GetActiveScene().name == "OfflineArena") {
                timerEnd = true;
                return true;
            }

            // If the stored end lies more than maxRespawnTime ahead, the wait restarts now at the
            // maximum. For example, with a 60 s maximum, an end 200 s ahead becomes one 60 s
            // ahead.
            if ((new DateTime(instance.save.endGameSave.lastEndGameTime).AddSeconds(instance.save.endGameSave.lastRespwanTime) - DateTime.UtcNow).TotalSeconds > GameSettings.Loaded.respawnSettings.maxRespawnTime) {
                instance.save.endGameSave.lastEndGameTime = DateTime.UtcNow.Ticks;
                instance.save.endGameSave.lastRespwanTime = GameSettings.Loaded.respawnSettings.maxRespawnTime;
            }

            // A stored wait longer than the maximum is cut down to it, even when its end is near.
            if (instance.save.endGameSave.lastRespwanTime > GameSettings.Loaded.respawnSettings.maxRespawnTime) {
                instance.save.endGameSave.lastRespwanTime = GameSettings.Loaded.respawnSettings.maxRespawnTime;
            }

            // Zero or less left means the wait is over. A wait set to 0 by OnBuyButton lands here,
            // because its end equals the past lastEndGameTime.
            if ((new DateTime(instance.save.endGameSave.lastEndGameTime).AddSeconds(instance.save.endGameSave.lastRespwanTime) - DateTime.UtcNow).TotalSeconds <= 0) {
                timerEnd = true;
                return true;
            } else {
                timerEnd = false;
            }

            ShowAfterMenu(onStart, earnedStars);
            return false;
        }

        /// <summary>
        /// Entry point after a round. itWasShown records whether the panel was already open; in
        /// that case the running wait is kept, pack offers are skipped, and DecideWhatShow is told.
        /// </summary>
        public static void Show(BaseEndGameStatistic endGameStatistic, Action onEnd, bool initialDelay, bool isEndGame = true) {
            bool itWasShown = IsNowShowing;
            IsNowShowing = true;
            UILayout.SetLayoutActive(UILayout.Layout.InGame, false);
            // Analytics only: every score above 20 shares one event, and lower scores log the
            // exact value.
            if (endGameStatistic.score > 20) {
                AnaliticsManager.LogFaceBookEvent("AboveLevel20");
            } else {
                AnaliticsManager.LogFaceBookEvent("Level riched " + endGameStatistic.score);
            }

            BaseEndGame panel = Instance;
            // Reset in case an earlier new-arena transition left play blocked.
            panel.isCanPlay = true;
            // The panel can still be inactive at this point, because Awake hides it and only
            // SetUpButtonsAndTextSave activates it; the coroutine is handed to CoroutineExecuter.
            CoroutineExecuter exe = new CoroutineExecuter();
            exe.Execute(panel.ShowCorutine(endGameStatistic, onEnd, isEndGame, itWasShown, initialDelay));
        }

        /// <summary>
        /// Reopens the panel for a wait that is still running, with no round to pay out.
        /// realEndGame is set, and the counters show the stored totals without a count-up.
        /// </summary>
        public static void ShowAfterMenu(Action onEnd, int earnedStars) {
            IsNowShowing = true;

            BaseEndGame panel = Instance;
            panel.isCanPlay = true;
            panel.openTime = Time.realtimeSinceStartup;
            panel.realEndGame = true;

            Save save = Saver.GetCurrenetSave();

            float timeToInvoke;
            // Asks for a reward type with a score of 0; the out delay is not used on this path.
            AdsManager.RewardType rewardType = AdsManager.Instance.DecideWhatShow(save, 0, false, out timeToInvoke, true, false);

            // Reads panel.save, which IsCanStart has just loaded when the call comes from there.
            panel.LoadNoTimerPrice();
            panel.ButtonInitialization(rewardType, earnedStars);

            // The stored cost becomes the baseline that Update scales down as the wait runs.
            panel.initialBuyLifeCost = panel.save.endGameSave.currentBuyLifeCost;
            panel.restartCost.text = panel.save.endGameSave.currentBuyLifeCost.ToString();

            UILayout.SetLayoutActive(UILayout.Layout.InGame, false);

            var rect = panel.GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;

            // No count-up on this path, so Update goes straight to the timer.
            panel.starsAnimEnd = true;
            panel.action = onEnd;

            panel.starsCount.text = save.Stars.ToString();

            // Offline leaves the trophy text as it was.
            switch (ArenaHelper.currentMode) {
                case Mode.KillTheKing:
                    panel.trophyCount.text = save.kingTrophy.Trophy.ToString();
                    break;
                case Mode.Smash:
                    panel.trophyCount.text = save.smashTrophy.Trophy.ToString();
                    break;
                case Mode.Offline:
                    break;
                default:
                    panel.trophyCount.text = save.Trophy.ToString();
                    break;
            }

            panel.InitUiAfter();
            panel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Restarts the star display from the save's current stars, keeping the existing
        /// additionalStars and startStarsTime. If the count-up time has already passed, Update
        /// writes the total on its next frame.
        /// </summary>
        public static void UpdateStarsFromDayly() {
            if (instance != null) {
                instance.starsAnimEnd = false;
                instance.initialStars = Saver.GetCurrenetSave().Stars;
            }
        }

        /// <summary>
        /// Pays out the round and fills the panel in this order: reward and arena first, then
        /// pop-ups, then (after the ad decision's delay) the buttons, timer and subclass UI, and
        /// finally the save is written.
        /// </summary>
        private IEnumerator ShowCorutine(BaseEndGameStatistic endGameStatistic, Action onEnd, bool isRealEndGame, bool itWasShown, bool doInitialDelay) {
            // Set before CollectStarsAndTrophy, which reads it and passes it on to
            // CalculateNextArena.
            realEndGame = isRealEndGame;

            // Fills initialStars, additionalStars and the trophy pair. When the arena changes, it
            // may also replace action and block play.
            CollectStarsAndTrophy(endGameStatistic, out var isNewArena, out var showAds);

            if (doInitialDelay) {
                // Short pause in real time, unaffected by Time.timeScale.
                yield return new WaitForSecondsRealtime(0.15f);
            }

            // Counts the game over, records enemies and stamps openTime.
            RectTransform rectPanelTransform = InitRectAndSave(endGameStatistic);

            // Null only when the panel is already destroyed; the game then loads scene 1.
            if (rectPanelTransform == null) {
                SceneManager.LoadScene(1);
                yield break;
            }

            this.LoadNoTimerPrice();

            // In Classic, after enough real deaths without a shop visit, the player is sent to the
            // character shop instead of this panel, with the round paid by CollectStarsAndTrophy.
            if (isRealEndGame && ArenaHelper.currentMode == Mode.Classic) {
                this.save.noVisitShop++;
                if (this.save.noVisitShop >= GameSettings.Loaded.redirectToStoreAfter) {
                    Saver.GetCurrenetSave();
                    IsNowShowing = false;
                    GameManager.Instance.AddArgument(GameManager.LevelArguments.CharacterShop);
                    GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, ArenaHelper.Settings);

                    if (ArenaHelper.currentArena != null)
                        ArenaHelper.currentArena.EndGame();
                    SceneManager.LoadSceneAsync(1);
                    LoadingPanel.Instance.Show();
                    yield break;
                }
            }

            var kingEndGameStatistic = endGameStatistic as KingEndGameStatistic;
            // For the ad decision, a King round with killedTop set loses 20 from its score (25
            // becomes 5); every other statistic uses its score as is.
            int realScore = kingEndGameStatistic != null ? kingEndGameStatistic.killedTop ? kingEndGameStatistic.score - 20 : kingEndGameStatistic.score : endGameStatistic.score;
            AdsManager.RewardType rewardType;
            float timeToInvoke;

            // Pop-ups are skipped while a newly unlocked arena is opening. If a pop-up was shown,
            // the last DecideWhatShow argument is true; otherwise it is true only when
            // CalculateNextArena cleared showAds.
            if (ShowPopUps(this, isRealEndGame, itWasShown, rectPanelTransform, isNewArena && !showAds)) {
                rewardType = AdsManager.Instance.DecideWhatShow(save, realScore, itWasShown, out timeToInvoke, false, true);
            } else {
                rewardType = AdsManager.Instance.DecideWhatShow(save, realScore, itWasShown, out timeToInvoke, false, !showAds);
            }

            // The delay from DecideWhatShow holds back the buttons and the timer, in real time.
            yield return new WaitForSecondsRealtime(timeToInvoke);

            // Hides all three reward buttons; ButtonInitialization then shows the chosen one,
            // priced from this round's stars.
            SetUpButtonsAndTextSave(endGameStatistic, itWasShown);
            ButtonInitialization(rewardType, this.additionalStars);

            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, isRealEndGame ? "OnDeath" : "OnRespawn",
                new KeyValuePair<string, object>("Dies", endGameStatistic.death),
                new KeyValuePair<string, object>("Kills", endGameStatistic.score),
                new KeyValuePair<string, object>("LiveTime", endGameStatistic.liveTime),
                new KeyValuePair<string, object>("RewardStars", this.additionalStars),
                new KeyValuePair<string, object>("RewardTrophy", this.additionalTrophy)
            );

            // Starts both the count-up and the countdown from this frame.
            this.starsAnimEnd = false;
            timerEnd = false;
            this.startStarsTime = Time.realtimeSinceStartup;

            // For a new arena, action already reloads the scene, so onEnd is dropped.
            if (!isNewArena) {
                this.action = onEnd;
            }

            // Runs after SetUpButtonsAndTextSave has set the wait, so the noTimer branch overrides
            // that start time.
            SetUpTimer();

            InitUi(endGameStatistic, isRealEndGame);
            SaveLastState(endGameStatistic, isRealEndGame);

            // Persists the reward, arena change, countdown and counters set above.
            Saver.SaveSave(false);

            AnaliticsManager.LogFaceBookEvent(isRealEndGame ? "Game Over" : "Respawn");
        }

        /// <summary>
        /// Lays out the cost and timer area. With noTimer, the countdown is hidden and marked over;
        /// otherwise the cost block is shown and the timer block is moved to x = 100.
        /// </summary>
        private void SetUpTimer() {
            if (this.save.noTimer) {
                this.restartStar.SetActive(false);
                this.restartCost.gameObject.SetActive(false);
                this.timerText.gameObject.SetActive(false);

                // Moves the Time and Money labels into the space left by the hidden elements.
                var timerText = this.timerText.transform.parent.Find("Time").GetComponent<RectTransform>();
                if (timerText != null) {
                    timerText.anchoredPosition = new Vector2(6f, 5.5f);
                }
                var costText = this.restartCost.transform.parent.Find("Money").GetComponent<RectTransform>();
                if (costText != null) {
                    costText.anchoredPosition = new Vector2(9.71f, 5.5f);
                }

                // The ticks of DateTime.MinValue put the end computed from them far in the past.
                this.save.endGameSave.lastEndGameTime = DateTime.MinValue.Ticks;
                this.timerImage.fillAmount = 0;
                this.timerText.text = "00:00";
                timerEnd = true;
            } else {
                this.restartCost.transform.parent.gameObject.SetActive(true);

                var parentRect = this.timerText.transform.parent.GetComponent<RectTransform>();
                if (parentRect != null) {
                    parentRect.anchoredPosition = new Vector2(100, parentRect.anchoredPosition.y);
                }
            }
        }

        /// <summary>
        /// Activates the panel and hides the reward buttons; on a first showing it also starts a
        /// new wait.
        /// </summary>
        private void SetUpButtonsAndTextSave(BaseEndGameStatistic endGameStatistic, bool itWasShown, bool recursive = false) {
            try {
                this.gameObject.SetActive(true);
                this.videoButton.SetActive(false);
                this.inviteButton.SetActive(false);
                this.shareButton.SetActive(false);

                // A respawn while the panel is open keeps the running wait and cost.
                if (!itWasShown) {
                    save.endGameSave.lastEndGameTime = DateTime.UtcNow.Ticks;
                    // CalculateRespawnTime returns the wait in seconds, from the life time and
                    // stars, and writes the buy-life cost through its out parameter.
                    save.endGameSave.lastRespwanTime = GameSettings.Loaded.CalculateRespawnTime(endGameStatistic.liveTime, endGameStatistic.stars, out save.endGameSave.currentBuyLifeCost);
                    this.initialBuyLifeCost = save.endGameSave.currentBuyLifeCost;
                    this.restartCost.text = Mathf.FloorToInt(save.endGameSave.currentBuyLifeCost).ToString();
                }
            } catch (Exception e) {
                // Logs every object used above, so the failing one can be identified.
                Debug.LogError(string.Format("{0}/{1}/{2}/{3}/{4}/{5} : ", gameObject, videoButton, inviteButton, shareButton, this.save, restartCost) + e);
                // A missing save is loaded and the setup retried once; the recursive flag stops a
                // second retry.
                if (this.save == null && !recursive) {
                    this.save = Saver.GetCurrenetSave();
                    SetUpButtonsAndTextSave(endGameStatistic, itWasShown, true);
                }
            }
        }

        /// <summary>
        /// Centres the panel, reloads the save and records the round; returns null only for a
        /// destroyed panel.
        /// </summary>
        private RectTransform InitRectAndSave(BaseEndGameStatistic endGameStatistic) {
            // Unity's overloaded == makes a destroyed component compare equal to null.
            if (this == null) {
                Debug.LogError("This is null");
                return null;
            }

            RectTransform rect = GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;
            this.save = Saver.GetCurrenetSave();
            this.save.endGameSave.count++;
            // Offline rounds leave the enemy records untouched.
            if (ArenaHelper.currentMode != Mode.Offline) {
                this.save.enemies.InsertByKill(endGameStatistic.killer);
                this.save.enemies.InsertByDeath(endGameStatistic.kills);
            }
            openTime = Time.realtimeSinceStartup;
            return rect;
        }

        /// <summary>
        /// The first panel becomes the instance and hides itself; any other panel is destroyed.
        /// </summary>
        protected virtual void Awake() {
            if (instance == null) {
                instance = this;
                gameObject.SetActive(false);
            } else if (instance != this) {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Hiding the panel also hides the mini-game banner that ShowPopUps may have created.
        /// </summary>
        private void OnDisable() => MiniGameBanner.Hide();

        /// <summary>
        /// Runs the star and trophy count-up first, then the respawn countdown while timerEnd is
        /// false.
        /// </summary>
        protected virtual void Update() {
            if (!this.starsAnimEnd) {
                // A normalised 0..1 progress; once it reaches 1 the exact totals are written.
                var time = (Time.realtimeSinceStartup - this.startStarsTime) / this.addStarsAnimationTime;
                // Example: 100 stars plus 50 over a 2 s count-up show 125 after 1 s.
                if (time < 1) {
                    this.starsCount.text = Mathf.FloorToInt(initialStars + additionalStars * time).ToString();
                    // Offline has no trophy track, so its text is left alone.
                    if (ArenaHelper.currentMode != Mode.Offline) {
                        this.trophyCount.text = Mathf.FloorToInt(initialTrophy + additionalTrophy * time).ToString();
                    }
                } else {
                    this.starsAnimEnd = true;
                    this.starsCount.text = (this.initialStars + this.additionalStars).ToString();
                    if (ArenaHelper.currentMode != Mode.Offline) {
                        this.trophyCount.text = (this.initialTrophy + this.additionalTrophy).ToString();
                    }
                }
            }

            if (timerEnd) {
                return;
            }

            // The end of the wait is the stored start plus the stored wait in seconds.
            DateTime end = new DateTime(this.save.endGameSave.lastEndGameTime).AddSeconds(this.save.endGameSave.lastRespwanTime);
            float progress = (float)(end - DateTime.UtcNow).TotalSeconds;

            // Fraction of the wait already gone: with a 30 s wait and 12 s left it is 0.6, so the
            // ring fill becomes 0.4.
            float progressDelta = 1 - (progress / this.save.endGameSave.lastRespwanTime);
            TimeSpan span = end - DateTime.UtcNow;

            // A wait left longer than the maximum is capped by moving its start back, so it ends
            // maxRespawnTime from now.
            if (span.TotalSeconds > GameSettings.Loaded.respawnSettings.maxRespawnTime) {
                // The span and progress computed above still hold the old values for this frame.
                this.save.endGameSave.lastEndGameTime = DateTime.UtcNow.AddSeconds(GameSettings.Loaded.respawnSettings.maxRespawnTime - this.save.endGameSave.lastRespwanTime).Ticks;
            }

            // With under one second left, the wait ends at once.
            if (span.TotalMilliseconds >= 1000) {
                this.timerImage.fillAmount = 1 - progressDelta;
                if (span.Ticks > 0) {
                    if (GameSettings.Loaded.useStarsDec) {
                        // The cost falls with the time left, truncated by the int cast: a baseline
                        // of 50 with 0.4 of the wait left gives 20.
                        save.endGameSave.currentBuyLifeCost = (int)(this.initialBuyLifeCost * (1 - progressDelta));
                        this.restartCost.text = save.endGameSave.currentBuyLifeCost.ToString();
                    }
                    // The remaining ticks, read as a DateTime, format as minutes and seconds; 12 s
                    // left shows 00:12.
                    this.timerText.text = new DateTime(span.Ticks).ToString("mm:ss");
                }
            } else {
                // Wait over: the display is zeroed, the cost is cleared and saved, and timerEnd is
                // set so that Update stops counting and OnPlayButton allows play.
                this.timerImage.fillAmount = 0;
                this.timerText.text = "00:00";
                this.restartCost.text = "0";
                Saver.GetCurrenetSave().endGameSave.currentBuyLifeCost = 0;
                Saver.SaveSave(false);
                timerEnd = true;
            }
        }

        /// <summary>
        /// Plays a rewarded video. Only a completed view pays the button's cost, and the button is
        /// hidden either way.
        /// </summary>
        public void OnVideoButton() {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "Video Ads");

            // Long background mode is kept for the length of the video and set back to Short in
            // the callback.
            GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Long;

            AdsManager.Instance.PlayVideo(delegate (bool complete) {
                GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Short;
                if (complete) {
                    this.save.endGameSave.isAdsActivated = true;

                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ActionComplete", "Action", "Video Ads Completed");
                    AddStars(this.videoButton.Cost);
                    AnaliticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", this.videoButton.Cost, GetResources(), "Video");
                }
                videoButton.SetActive(false);
            });
        }

        /// <summary>
        /// Rewards only a successful login followed by a successful share, and stamps
        /// lastSocialShareActiveTime; if either step fails, the button stays visible.
        /// </summary>
        public void OnShareButton() {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "Share");

            FacebookManager.LoggIn(delegate (bool l) {
                if (l) {
                    FacebookManager.Share(delegate (bool s) {
                        if (s) {
                            this.save.endGameSave.isAdsActivated = true;

                            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ActionComplete", "Action", "Share Completed");

                            Saver.GetCurrenetSave().lastSocialShareActiveTime = DateTime.UtcNow.Ticks;
                            AddStars(shareButton.Cost);
                            AnaliticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", this.shareButton.Cost, GetResources(), "Share");
                            shareButton.SetActive(false);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Same flow for a messenger invite: on success it stamps lastSocialInviteActiveTime, pays
        /// the cost and hides the button.
        /// </summary>
        public void OnInviteButton() {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "Invite");

            MassangerController.SendMessage(delegate (bool i) {
                if (i) {
                    this.save.endGameSave.isAdsActivated = true;

                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ActionComplete", "Action", "Invite Completed");

                    Saver.GetCurrenetSave().lastSocialInviteActiveTime = DateTime.UtcNow.Ticks;
                    AddStars(inviteButton.Cost);
                    AnaliticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", this.inviteButton.Cost, GetResources(), "Invite");
                    inviteButton.SetActive(false);
                }
            });
        }

        public void OnLeaderBoardButton() {
            LeaderBoard.ShowLeaderBoard();

            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "Leaderboard");
            AnaliticsManager.LogFaceBookEvent("Leaderboards button");

        }

        /// <summary>
        /// Buys an immediate restart for the current cost in stars. Does nothing during IsSpeedUp
        /// or while isCanPlay is false.
        /// </summary>
        public void OnBuyButton() {
            if (InternetStatusManager.IsSpeedUp) {
                return;
            }

            if (!this.isCanPlay) {
                return;
            }

            if (this.save.endGameSave.currentBuyLifeCost == 0) {
                AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "PlayForCoinsZero");
                AnaliticsManager.LogFaceBookEvent("PlayForCoinsZero button");
            } else {
                AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "PlayForCoins");
                AnaliticsManager.LogFaceBookEvent("PlayForCoins button");
            }

            // Affordable when the cost does not exceed the current stars. A cost of 0 logs the
            // zero variant but takes the same path.
            if (this.save.endGameSave.currentBuyLifeCost <= Saver.GetCurrenetSave().Stars) {
                AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "OnBuyLive",
                   new KeyValuePair<string, object>("LiveCost", this.save.endGameSave.currentBuyLifeCost),
                   new KeyValuePair<string, object>("WaitTime", this.save.endGameSave.lastRespwanTime)
               );

                AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ActionComplete", "Action", this.save.endGameSave.currentBuyLifeCost == 0 ? "PlayForCoinsZero" : "PlayForCoins");
                AnaliticsManager.LogFaceBookEvent("PlayForCoinsZero button");

                // Kept before RemoveStars so that the sink event reports the amount spent.
                int spentCost = this.save.endGameSave.currentBuyLifeCost;
                save.RemoveStars(this.save.endGameSave.currentBuyLifeCost);

                if (this.save.endGameSave.currentBuyLifeCost > 0) {
                    AnaliticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", spentCost, GetResources(), "BuyLife");
                }
                // A wait of 0 makes the end equal lastEndGameTime, so IsCanStart finds the wait
                // over next time.
                save.endGameSave.lastRespwanTime = 0;
                Saver.SaveSave(false);
                SoundManager.Play(SoundType.UiClick);
                StartGame();
            } else {
                AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "PlayForCoins Failed");
                AnaliticsManager.LogFaceBookEvent("PlayForCoins button Filed");
                SoundManager.Play(SoundType.CantStartSound);
            }
        }

        /// <summary>
        /// Starts for free only once timerEnd is set; before that it plays the cannot-start sound.
        /// </summary>
        public void OnPlayButton() {
            if (InternetStatusManager.IsSpeedUp) {
                return;
            }

            if (!isCanPlay) {
                return;
            }

            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "PlayForFree");
            if (!timerEnd) {
                AnaliticsManager.LogFaceBookEvent("PlayForFree button Failed");
                SoundManager.Play(SoundType.CantStartSound);
            } else {
                AnaliticsManager.LogFaceBookEvent("PlayForFree button");
                AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ActionComplete", "Action", "PlayForFree");

                UILayout.SetLayoutActive(UILayout.Layout.ArenaSelect, false);

                SoundManager.Play(SoundType.UiClick);
                StartGame();
            }
        }

        /// <summary>
        /// Ends the current arena, hides the banner and loads scene 1 asynchronously behind the
        /// loading panel.
        /// </summary>
        public void OnMainMenu() {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "Home");
            AdsManager.Instance.HideBanner();

            AnaliticsManager.LogFaceBookEvent("Home button");
            if (ArenaHelper.currentArena != null)
                ArenaHelper.currentArena.EndGame();
            SceneManager.LoadSceneAsync(1);
            LoadingPanel.Instance.Show();
        }

        /// <summary>
        /// Ignores presses within one second of opening. The purchase callback repeats the no-timer
        /// layout of SetUpTimer and saves at once.
        /// </summary>
        public void OnBuyNoTimer() {
            if (Time.realtimeSinceStartup - this.openTime < 1) {
                return;
            }

            SoundManager.Play(SoundType.UiClick);
            InAppPurchasingManager.current.BuyNoTimer(delegate {
                this.restartCost.gameObject.SetActive(false);
                this.timerText.gameObject.SetActive(false);
                this.restartStar.SetActive(false);
                var timerText = this.timerText.transform.parent.Find("Time").GetComponent<RectTransform>();
                timerText.anchoredPosition = new Vector2(6f, 5.5f);
                var costText = this.restartCost.transform.parent.Find("Money").GetComponent<RectTransform>();
                costText.anchoredPosition = new Vector2(9.71f, 5.5f);
                this.save.endGameSave.lastEndGameTime = DateTime.MinValue.Ticks;
                Saver.SaveSave(false);
                this.timerImage.fillAmount = 0;
                this.timerText.text = "00:00";
                timerEnd = true;
            });
        }

        public void OnShowArenasButton() {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "ButtonPressed", "Button", "ShowArenas");
            AnaliticsManager.LogFaceBookEvent("ShowArenas button");
            UILayout.SetLayoutActive(UILayout.Layout.ArenaSelect, true);
            UILayout.SetLayoutActive(UILayout.Layout.EndGame, false);
            UILayout.GetLayout(UILayout.Layout.ArenaSelect, typeof(UI.Main.ArenaSelect)).GetComponent<UI.Main.ArenaSelect>().OpenCurrent();
        }

        /// <summary>
        /// Shared exit for both play buttons: clears IsNowShowing, switches back to the in-game
        /// layout and hides the panel before running action, which may reload the scene for a new
        /// arena.
        /// </summary>
        private void StartGame() {
            IsNowShowing = false;
            AdsManager.Instance.HideBanner();
            UILayout.SetLayoutActive(UILayout.Layout.InGame, true);
            gameObject.SetActive(false);
            action();
        }

        /// <summary>
        /// Credits stars to the save at once and animates from the old total. The update line makes
        /// additionalStars equal count, so 200 stars plus 30 count up to 230.
        /// </summary>
        protected virtual void AddStars(int count) {
            this.starsAnimEnd = false;
            this.startStarsTime = Time.realtimeSinceStartup;
            Save save = Saver.GetCurrenetSave();
            initialStars = save.Stars;
            additionalStars += count - additionalStars;
            save.Stars += additionalStars;
            Saver.SaveSave(false);
        }

        /// <summary>
        /// Folds the last gain into the start value and counts up to the save's current stars: a
        /// start of 100 with 20 added and 150 saved becomes 120 counting up to 150.
        /// </summary>
        public void UpdateStars() {
            this.starsAnimEnd = false;
            this.startStarsTime = Time.realtimeSinceStartup;
            this.initialStars += additionalStars;
            additionalStars = save.Stars - initialStars;
        }

        /// <summary>
        /// The base version only logs the arena and tracks weak rounds; it sets neither
        /// additionalStars nor additionalTrophy.
        /// </summary>
        protected virtual void CalculateRevardForBattle(BaseEndGameStatistic statistic, bool isEndGame) {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.Arena, "PlayOnArena" + ArenaHelper.currentMode, "Arena", Saver.GetCurrenetSave().currentArena);
            AnaliticsManager.LogFaceBookEvent("Player on " + ArenaHelper.currentMode);
            int index = ArenaHelper.GetCurrentIndex();
            // Arenas below index 4 are not tracked, nor is any round within a day of the last rent
            // helper.
            if (index < 4 || (DateTime.UtcNow - new DateTime(save.lastShowRentHelper)).TotalDays < 1) {
                return;
            }

            // Fewer than 5 kills in total counts as a lost round for this arena; 5 or more resets
            // the count, which ShowPopUps compares with 10.
            if (statistic.kills.Sum((arg) => arg.Value) < 5) {
                save.IncreaseLostTime(index, out int _);
            } else {
                save.SetCurrentLostTime(index, 0);
            }
        }

        /// <summary>
        /// Shows exactly one reward button for the chosen type and prices it from stars. If a video
        /// is not yet loaded, all three are hidden and caching starts instead.
        /// </summary>
        private void ButtonInitialization(AdsManager.RewardType rewardType, int stars) {
            GameSettings.RewardAction rAction;
            AdditionalButton button;
            switch (rewardType) {
                case AdsManager.RewardType.Invite:
                    button = this.inviteButton;
                    button.SetActive(true);
                    this.shareButton.SetActive(false);
                    this.videoButton.SetActive(false);
                    rAction = GameSettings.Loaded.inviteReward;
                    break;
                case AdsManager.RewardType.Share:
                    button = this.shareButton;
                    button.SetActive(true);
                    this.videoButton.SetActive(false);
                    this.inviteButton.SetActive(false);
                    rAction = GameSettings.Loaded.shareReward;
                    break;
                case AdsManager.RewardType.Video:
                    if (!AdsManager.Instance.IsVideoReady) {
                        AdsManager.Instance.CacheVideoAd();
                        this.videoButton.SetActive(false);
                        this.shareButton.SetActive(false);
                        this.inviteButton.SetActive(false);
                        return;
                    }
                    button = this.videoButton;
                    button.SetActive(true);
                    this.shareButton.SetActive(false);
                    this.inviteButton.SetActive(false);
                    rAction = GameSettings.Loaded.videoReward;
                    break;
                default:
                    // Any other reward type throws.
                    throw new ArgumentOutOfRangeException(nameof(rewardType), rewardType, null);
            }
            var percent = rAction.percent;
            var constCoins = rAction.constCoins;
            // The cost is constCoins plus percent of stars rounded up, capped at 500; 10 plus 0.5
            // of 37 gives 29.
            button.SetCost(Mathf.Min(constCoins + Mathf.CeilToInt(stars * percent), 500));
        }

        /// <summary>
        /// Finds the arena matching the trophy count, writes it back through currentArena and
        /// currentMax, and returns its settings only when it changed. showAds turns false only when
        /// a never-reached arena is opened outside Duel.
        /// </summary>
        private LocationSettings CalculateNextArena(out bool showAds, int minDiff, int currentTrophyCount, ref int currentArena, ref int currentMax) {
            showAds = true;
            // Classic1 and Offline never move between arenas, and only a real end game can move.
            if (ArenaHelper.currentMode == Mode.Classic1 || ArenaHelper.currentMode == Mode.Offline) return null;

            LocationSettings newLoc = null;

            if (!realEndGame) return null;

            var settings = ArenaHelper.GetSettingsForCurrent();
            var neededIndex = -1;

            // Picks the arena just below the first one whose trophyMin exceeds the count. With
            // thresholds 0, 100 and 200, 150 trophies give index 1; if no threshold exceeds the
            // count, the last arena is picked.
            for (var i = 0; i < settings.Length; i++) {
                if (settings[i].trophyMin > currentTrophyCount) {
                    if (i > 0) {
                        neededIndex = i - 1;
                        newLoc = settings[i - 1];
                    } else {
                        neededIndex = 0;
                        newLoc = settings[0];
                    }
                    break;
                }
            }

            if (neededIndex < 0) {
                neededIndex = settings.Length - 1;
                newLoc = settings[neededIndex];
            }

            // Adds a margin before dropping one arena: in arena 2 with trophyMin 200 and minDiff
            // 30, 175 trophies stay in arena 2, while 150 drop to arena 1.
            if (neededIndex + 1 == currentArena && settings[currentArena].trophyMin - minDiff <= currentTrophyCount) {
                newLoc = settings[currentArena];
                neededIndex = currentArena;
            }

            // No change returns null and leaves both counters as they were.
            if (currentArena == neededIndex) {
                return null;
            }

            // Moving up: a new maximum blocks play and opens the arena screen after a delay
            // through ShowArenasNew, while an arena reached before opens the selector at once.
            // Duel does neither.
            if (currentArena < neededIndex) {
                if (neededIndex > currentMax) {
                    if (ArenaHelper.currentMode != Mode.Classic1) {
                        if (ArenaHelper.currentMode != Mode.Duel) {
                            showAds = false;
                            this.isCanPlay = false;
                            CoroutineExecuter exe = new CoroutineExecuter();
                            exe.Execute(ShowArenasNew(neededIndex));
                        }
                    }
                } else {
                    if (ArenaHelper.currentMode != Mode.Classic1) {
                        if (ArenaHelper.currentMode != Mode.Duel) {
                            UILayout.GetLayout(UILayout.Layout.ArenaSelect, typeof(UI.Main.ArenaSelect)).GetComponent<UI.Main.ArenaSelect>().Open(neededIndex);
                        }
                    }
                }
            }

            // The analytics take a move up as Complete and a move down as Fail of the old arena,
            // each plus Start of the new one.
            if (currentArena < neededIndex) {
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, GetResources(), currentArena);
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, GetResources(), neededIndex);
            } else if (currentArena > neededIndex) {
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, GetResources(), currentArena);
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, GetResources(), neededIndex);
            }

            // Written back through ref into the mode's own fields of the save.
            currentArena = neededIndex;

            // A new maximum is logged as an unlock, with a separate event name for King.
            if (currentMax < currentArena) {
                currentMax = currentArena;
                if (ArenaHelper.currentMode == Mode.KillTheKing) {
                    AnaliticsManager.LogFaceBookEvent("Unlock arena King" + currentMax);
                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.Arena, "UnlockNextKing", "Arena", currentMax, true);
                } else {
                    AnaliticsManager.LogFaceBookEvent("Unlock arena " + currentMax);
                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.Arena, "UnlockNext", "Arena", currentMax, true);
                }
            }

            return newLoc;
        }

        /// <summary>
        /// Sets up the no-timer purchase button: hidden once bought or while purchasing is not
        /// initialised, and otherwise labelled with the store price of NoTimer.
        /// </summary>
        private void LoadNoTimerPrice() {
            if (this.buyButton == null) {
                return;
            }

            if (this.save.noTimer || !InAppPurchasingManager.current.IsInitialized()) {
                this.buyButton.SetActive(false);
            } else {
                if (InAppPurchasingManager.current != null) {
                    this.buyButton.transform.Find("Price").GetComponent<Text>().text = InAppPurchasingManager.current.GetPrice("NoTimer");
                }
            }
        }

        /// <summary>
        /// Tries pop-ups in order: daily reward, rating, rent, then pack offers or a mini-game
        /// banner. Returns true for the daily reward, a rating request, a rent pop-up and the last
        /// pack of a cycle; a rent banner, a regular pack offer or the mini-game banner return
        /// false.
        /// </summary>
        private bool ShowPopUps(BaseEndGame panel, bool isRealEndGame, bool itWasShown, RectTransform rectPanelTransform, bool isNewArenaAnimation) {
            // A newly unlocked arena is opening, so no pop-up competes with it.
            if (isNewArenaAnimation) {
                return false;
            }

            // Counts game overs down to the daily reward. At exactly 0 the reward shows and the
            // counter is parked at -100, so later decrements move away from zero.
            save.delayInGameOverToShowDailyInMenu--;
            if (save.delayInGameOverToShowDailyInMenu == 0) {
                save.delayInGameOverToShowDailyInMenu = -100;
                DailyRewardPanel.CurrentPanel.Show(isRealEndGame);
                return true;
            }

            // RatePanel.Show reports whether it showed; a shown rating request ends the search.
            if (RatePanel.Show(false, true)) {
                return true;
            }

            // Without a rented character, the rent offer is due after showNextRent; with one, only
            // its banner is shown, and packs are skipped.
            if (panel.save.rentCharacter == null || !panel.save.isRentCharacterExist) {
                if (DateTime.UtcNow.Ticks > this.save.showNextRent) {
                    save.rentShowTime++;
                    int days = 0;

                    // The gaps between rent offers grow with the count: 2 days after the first, 5
                    // after the second, 30 after that.
                    switch (save.rentShowTime) {
                        case 1:
                            days = 2;
                            break;

                        case 2:
                            days = 5;
                            break;

                        case 3:
                            days = 30;
                            break;

                        default:
                            days = 30;
                            break;
                    }

                    save.showNextRent = DateTime.UtcNow.AddDays(days).Ticks;

                    RentPopUp.CreatePanel(rectPanelTransform, isRealEndGame);
                    return true;
                } else {
                    // Between rent offers, players in arena index 4 or higher, outside Classic1,
                    // King and Smash, who have 10 weak rounds there get the rent helper; this
                    // happens at most once per day, and the count restarts.
                    if (ArenaHelper.currentMode != Mode.Classic1 && ArenaHelper.currentMode != Mode.KillTheKing && ArenaHelper.currentMode != Mode.Smash) {
                        int index = ArenaHelper.GetCurrentIndex();
                        if (index >= 4) {
                            if (!((DateTime.UtcNow - new DateTime(save.lastShowRentHelper)).TotalDays < 1)) {
                                int lost = save.GetCurrentLostTime(index);
                                if (lost >= 10) {
                                    save.SetCurrentLostTime(index, 0);
                                    save.lastShowRentHelper = DateTime.UtcNow.Ticks;
                                    RentPopUp.CreatePanel(GetComponent<RectTransform>(), realEndGame);
                                    return true;
                                }
                            }
                        }
                    }

                }

            } else {
                if (panel.rentBanner == null) {
                    panel.rentBanner = RentBanner.CreateBanner(rectPanelTransform);
                }
                panel.rentBanner.Show();
                return false;
            }

            // Pack offers need a due time, a real death, a first showing and initialised
            // purchasing; otherwise the mini-game banner is shown.
            if (DateTime.UtcNow.Ticks > save.nextShowPack && isRealEndGame && !itWasShown && InAppPurchasingManager.current.IsInitialized()) {
                string locPrice;

                // Candidates are packs that are neither bought nor open by default.
                var packs = PackCollector.AllPacks.Where((Pack p) => {
                    return !panel.save.buyedPacks.Contains(p.inAppId) && !p.openByDef;
                }).ToArray();

                if (packs.Length == 0) {
                    return false;
                }

                // Keeps those not yet shown this cycle whose price is at least spendMoney,
                // cheapest first.
                packs = packs.Where((Pack p) => {
                    return !panel.save.lastShownPacks.Contains(p.inAppId) && InAppPurchasingManager.current.GetPriceDec(p.inAppId, out locPrice) >= panel.save.spendMoney;
                }).OrderBy((Pack p) => {
                    return InAppPurchasingManager.current.GetPriceDec(p.inAppId, out locPrice) - panel.save.spendMoney;
                }).ToArray();

                // All were shown in this cycle: the list restarts, and the next cycle is delayed
                // by DelayToShow more days (3 + 2 = 5 days), or by 90 days once MaxDelay is
                // reached.
                if (packs.Length == 0) {
                    this.save.lastShownPacks.Clear();

                    this.save.currentDelay += PackCollector.DelayToShow;

                    if (this.save.currentDelay < PackCollector.MaxDelay) {
                        this.save.nextShowPack = DateTime.UtcNow.AddDays(save.currentDelay).Ticks;
                    } else {
                        this.save.nextShowPack = DateTime.UtcNow.AddDays(90).Ticks;
                    }
                    Saver.SaveSave(false);
                    MiniGameBanner.CreateBanner(rectPanelTransform, isRealEndGame, false);
                    return false;
                } else {
                    // The cheapest pack is shown and marked, so the next offer moves on to the
                    // next price.
                    panel.save.lastShownPacks.Add(packs[0].inAppId);

                    var pack = packs[0];

                    // Recounts what remains after this pack to see whether it closed the cycle.
                    packs = PackCollector.AllPacks.Where((Pack p) => {
                        return !panel.save.buyedPacks.Contains(p.inAppId) && !p.openByDef;
                    }).ToArray();

                    packs = packs.Where((Pack p) => {
                        return !panel.save.lastShownPacks.Contains(p.inAppId) && InAppPurchasingManager.current.GetPriceDec(p.inAppId, out locPrice) >= panel.save.spendMoney;
                    }).ToArray();

                    // Last pack of the cycle: the delay grows as above, with 5 days once MaxDelay
                    // is reached, and the offer counts as a pop-up.
                    if (packs.Length == 0) {
                        this.save.lastShownPacks.Clear();

                        this.save.currentDelay += PackCollector.DelayToShow;

                        if (this.save.currentDelay < PackCollector.MaxDelay) {
                            this.save.nextShowPack = DateTime.UtcNow.AddDays(save.currentDelay).Ticks;
                        } else {
                            this.save.nextShowPack = DateTime.UtcNow.AddDays(5).Ticks;
                        }
                        Saver.SaveSave(false);

                        SpecialOfferPanel.ShowOneOffer(pack, rectPanelTransform);
                        return true;
                    }                    

                    SpecialOfferPanel.ShowOneOffer(pack, rectPanelTransform);
                    // Otherwise the next pack comes after DeleyToShowEachPack days.
                    this.save.nextShowPack = DateTime.UtcNow.AddDays(PackCollector.DeleyToShowEachPack).Ticks;

                    Saver.SaveSave(false);
                }
            } else {
                MiniGameBanner.CreateBanner(rectPanelTransform, isRealEndGame, false);
            }
            return false;
        }

        /// <summary>
        /// Reads the start totals for the mode, gets and limits the reward, and on a real end game
        /// commits it, keeps trophies at zero or above, records the best score and changes arena if
        /// needed.
        /// </summary>
        private void CollectStarsAndTrophy(BaseEndGameStatistic endGameStatistic, out bool isNewArena, out bool showAds) {
            isNewArena = false;
            showAds = true;
            this.initialStars = this.save.Stars;
            if (ArenaHelper.currentMode == Mode.KillTheKing) {
                this.initialTrophy = this.save.kingTrophy.Trophy;
            } else if (ArenaHelper.currentMode == Mode.Smash) {
                this.initialTrophy = this.save.smashTrophy.Trophy;
            } else {
                this.initialTrophy = this.save.Trophy;
            }

            // May be overridden to fill additionalStars and additionalTrophy; the limits below
            // apply to whatever it leaves.
            CalculateRevardForBattle(endGameStatistic, realEndGame);

            // An upper limit only, applied when the arena's setting is positive.
            if (ArenaHelper.currentArena.Settings.maxStars > 0) {
                this.additionalStars = Mathf.Clamp(this.additionalStars, Int32.MinValue, ArenaHelper.currentArena.Settings.maxStars);
            }
            if (ArenaHelper.currentArena.Settings.maxTrophy > 0) {
                this.additionalTrophy = Mathf.Clamp(this.additionalTrophy, Int32.MinValue, ArenaHelper.currentArena.Settings.maxTrophy);
            }

            // Applied after the limit, so a maximum of 50 with a modifier of 2 can still pay 100.
            this.additionalStars *= this.save.starsModificator;

            if (realEndGame) {
                this.save.Stars += additionalStars;
                if (this.additionalStars > 0)
                    AnaliticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", this.additionalStars, GetResources(), "GameplayReward");

                // A loss is cut so trophies stop at zero: 10 trophies and -25 make
                // additionalTrophy -10, which the count-up then shows.
                if (this.initialTrophy + this.additionalTrophy < 0) {
                    this.additionalTrophy = -this.initialTrophy;
                }

                if (ArenaHelper.currentMode == Mode.KillTheKing) {
                    this.save.kingTrophy.Trophy += this.additionalTrophy;
                    if (this.save.kingTrophy.Trophy < 0) {
                        this.save.kingTrophy.Trophy = 0;
                    }
                } else if (ArenaHelper.currentMode == Mode.Smash) {
                    this.save.smashTrophy.Trophy += this.additionalTrophy;
                    if (this.save.smashTrophy.Trophy < 0) {
                        this.save.smashTrophy.Trophy = 0;
                    }
                } else {
                    this.save.Trophy += this.additionalTrophy;
                    if (this.save.Trophy < 0) {
                        this.save.Trophy = 0;
                    }
                }

                SetBestScore(this.save, endGameStatistic.score);
                LocationSettings locSett;
                // Each mode passes its own trophy count and arena fields; King and Smash share
                // trophyToReturnKing as the drop margin.
                if (ArenaHelper.currentMode == Mode.KillTheKing) {
                    locSett = CalculateNextArena(out showAds, GameSettings.Loaded.trophyToReturnKing, this.save.kingTrophy.Trophy, ref this.save.kingTrophy.currentArena, ref this.save.kingTrophy.maxCurrentArena);
                } else if (ArenaHelper.currentMode == Mode.Smash) {
                    locSett = CalculateNextArena(out showAds, GameSettings.Loaded.trophyToReturnKing, this.save.smashTrophy.Trophy, ref this.save.smashTrophy.currentArena, ref this.save.smashTrophy.maxCurrentArena);
                } else {
                    locSett = CalculateNextArena(out showAds, GameSettings.Loaded.trophyToReturn, this.save.Trophy, ref this.save.currentArena, ref this.save.maxCurrentArena);
                }

                // A changed arena replaces the level's settings argument and turns action into a
                // reload of the current scene.
                if (locSett != null) {
                    GameManager.Instance.RemoveArguments(GameManager.LevelArguments.SettingsNumber);
                    GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, locSett);

                    this.action = () => {
                        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
                        LoadingPanel.Instance.Show();
                    };
                    isNewArena = true;
                }
            }
        }

        /// <summary>
        /// Raises the best score of the mode's track; Classic, the team modes and DeathMatch share
        /// one. Classic, Classic1 and Smash upload an improvement together with the previous best,
        /// the leaderboard receives every score except in Offline, and modes not listed change
        /// nothing.
        /// </summary>
        protected static void SetBestScore([NotNull] Save save, int newBestScore) {
            switch (ArenaHelper.currentMode) {
                case Mode.Classic:
                case Mode.Team2:
                case Mode.Team3:
                case Mode.Team4:
                case Mode.DeathMatch:
                    if (save.classicBestScore < newBestScore) {
                        save.classicBestScore = newBestScore;
                        ScoreManager.UploadNewResult("ClassicScores", newBestScore, save.classicOldBestScore);
                        save.classicOldBestScore = newBestScore;
                    }
                    LeaderBoard.ReportScoreClassic(newBestScore);
                    break;
                case Mode.Classic1:
                    if (save.proBestScore < newBestScore) {
                        save.proBestScore = newBestScore;
                        ScoreManager.UploadNewResult("ProScores", newBestScore, save.proOldBestScore);
                        save.proOldBestScore = newBestScore;
                    }
                    LeaderBoard.ReportScorePro(newBestScore);
                    break;
                case Mode.KillTheKing:
                    if (save.kingBestScore < newBestScore) {
                        save.kingBestScore = newBestScore;
                    }
                    LeaderBoard.ReportScoreKing(newBestScore);
                    break;
                case Mode.Smash:
                    if (save.smashBestScore < newBestScore) {
                        save.smashBestScore = newBestScore;
                        ScoreManager.UploadNewResult("SmashScores", newBestScore, save.smashOldBestScore);
                        save.smashOldBestScore = newBestScore;
                    }
                    LeaderBoard.ReportScoreSmash(newBestScore);
                    break;
                case Mode.Offline:
                    if (save.offlineBestScore < newBestScore) {
                        save.offlineBestScore = newBestScore;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same grouping as SetBestScore; modes not listed fall back to the classic best.
        /// </summary>
        protected static int GetBestScore(Save save) {
            switch (ArenaHelper.currentMode) {
                case Mode.Classic:
                case Mode.Team2:
                case Mode.Team3:
                case Mode.Team4:
                case Mode.DeathMatch:
                    return save.classicBestScore;
                case Mode.Classic1:
                    return save.proBestScore;
                case Mode.KillTheKing:
                    return save.kingBestScore;
                case Mode.Smash:
                    return save.smashBestScore;
                case Mode.Offline:
                    return save.offlineBestScore;
                default:
                    return save.classicBestScore;
            }
        }

        /// <summary>
        /// Mode name used in analytics resource and progression events; Offline and unlisted modes
        /// report Classic.
        /// </summary>
        private string GetResources() {
            switch (ArenaHelper.currentMode) {
                case Mode.Classic:
                    return "Classic";
                case Mode.Classic1:
                    return "1SwordPro";
                case Mode.Team2:
                    return "Team2";
                case Mode.Team3:
                    return "Team3";
                case Mode.Team4:
                    return "Team4";
                case Mode.KillTheKing:
                    return "KillTheKing";
                case Mode.DeathMatch:
                    return "Survival";
                case Mode.Smash:
                    return "Smash";
                default:
                    return "Classic";
            }
        }

        /// <summary>
        /// Half a second after a new arena is unlocked, allows play again with no wait or cost and
        /// swaps the end-game layout for the arena screen at that index.
        /// </summary>
        private IEnumerator ShowArenasNew(int rightIndex) {
            yield return new WaitForSecondsRealtime(0.5f);
            isCanPlay = true;
            this.save.endGameSave.lastRespwanTime = 0;
            this.save.endGameSave.currentBuyLifeCost = 0;
            this.initialBuyLifeCost = this.save.endGameSave.currentBuyLifeCost;

            UILayout.SetLayoutActive(UILayout.Layout.ArenaSelect, true);
            UILayout.SetLayoutActive(UILayout.Layout.EndGame, false);
            UILayout.GetLayout(UILayout.Layout.ArenaSelect, typeof(UI.Main.ArenaSelect)).GetComponent<UI.Main.ArenaSelect>().Show(rightIndex);
        }


        /// <summary>
        /// Keeps IsNowShowing from staying set after the panel is gone.
        /// </summary>
        private void OnDestroy() {
            IsNowShowing = false;
        }

        /// <summary>
        /// Inspector-set pair of a button object and its label, plus the reward it pays.
        /// </summary>
        [Serializable]
        protected class AdditionalButton {
            private const string TextStarImage = "<quad name=Star size=0 width = 0/>";

            [SerializeField] private GameObject button;
            [SerializeField] private Text text;

            public int Cost { get; set; }

            /// <summary>
            /// Does nothing when no button object is assigned.
            /// </summary>
            public void SetActive(bool active) {
                if (this.button == null) {
                    return;
                }
                button.SetActive(active);
            }

            /// <summary>
            /// Rounds up for the stored Cost and shows the same number followed by the inline star
            /// quad tag; 12.2 becomes 13.
            /// </summary>
            public void SetCost(float cost) {
                Cost = Mathf.CeilToInt(cost);
                text.text = Mathf.CeilToInt(cost) + TextStarImage;
            }
        }
    }
}
