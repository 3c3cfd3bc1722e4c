/*
 * Runs the main menu screen and its first-start setup. Awake starts the ad, purchase, social,
 * real-time and Play Games services. It then calls Init, which drains queued level arguments into
 * the OnLoaded event and calls OnLoadSuccess to run either those queued handlers or the
 * play-button pulse. Update drives that pulse and the blinking hint on the empty name field, using
 * startTime, progress and the two move flags. The static secondLaunch and needToUnsubscribe flags
 * outlive the scene, so only the first menu of a process runs the one-time setup and may open the
 * character unlock panel. The button handlers swap UILayout panels or load scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Io.Ads;
using Io.Assets.Scripts.Helpers;
using Io.DailyRewards;
using Io.Helpers;
using Io.Localization;
using Io.Location;
using Io.Sounds;
using Io.SocialExtentions;
using Io.UI.CharacterUnlock;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GameAnalyticsSDK;
using Io.Helpers.SaveSystem;

namespace Io.UI
{
    public class MainMenu : MonoBehaviour
    {
        public LayerMask mask;

        [SerializeField] private InputField nameField;
        [SerializeField] private RawImage blinkImage;
        [SerializeField] private Text starsCount;
        [SerializeField] private Text trophyCount;
        /// <summary>
        /// Animators that are all switched on together when the intro animation starts.
        /// </summary>
        [SerializeField] private Animator[] allAnimator;
        /// <summary>
        /// Animators switched on one by one, 0.2 s apart; OnEnable resets their scale to zero and
        /// OnDisable turns them off so they play again.
        /// </summary>
        [SerializeField] private Animator[] deleyedInimation;
        /// <summary>
        /// Rects scaled by the pulse in Update, from 1 up to 1 + scaleFactor and back.
        /// </summary>
        [SerializeField] private RectTransform[] startButton;
        [SerializeField] private Button playWithFriend;
        [SerializeField] private GameObject daylyRewardsButton;

        private float loadTime;
        /// <summary>
        /// Length in seconds of one full pulse; each half (grow or shrink) takes time / 2 = 0.375
        /// s.
        /// </summary>
        private const float time = 0.75f;
        private const float scaleFactor = 0.15f;

        private float startTime = 0;
        private float progress = 0;

        private bool moveForward;
        private bool moveDownward;
        private int loadSucsessCount = 0;
        private int maxLoadSucsessCount = 1;
        private bool allLoaded = false;

        /// <summary>
        /// Time.time at which the name-field hint next toggles.
        /// </summary>
        private float blinkTime;
        private bool isBlink;
        private bool isStartLoad;
        /// <summary>
        /// Starts with one empty handler, so its invocation list has more than one entry only if
        /// CheckArguments queued a handler.
        /// </summary>
        private event Action OnLoaded = () => { };
        /// <summary>
        /// Static, so it survives scene reloads; set by the first Init of the process.
        /// </summary>
        private static bool secondLaunch = false;
        /// <summary>
        /// True from the first Init until that first menu is destroyed; later menus see false.
        /// </summary>
        private static bool needToUnsubscribe;

        /// <summary>
        /// Runs the one-time setup and registers callbacks; Init runs near the end, after the other
        /// services have been started.
        /// </summary>
        private void Awake()
        {
            playWithFriend.gameObject.SetActive(MassangerController.CanSend);
            daylyRewardsButton.SetActive(false);
            AdsManager.Instance.HideBanner();
            InternetStatusManager.StopSpeedUp();
            Twitter.AwakeInit();
            Twitter.Init();

            InAppPurchasingManager.current.InitializePurchasing();

            // Init sets secondLaunch later in this method, so the first menu of a process still
            // initializes the leaderboard here.
            if (!secondLaunch)
            {
                LeaderBoard.Init();
            }

            // OnEnable is reused as the refresh callback, so the scores are redrawn whenever the
            // daily reward panel raises RefreshUI.
            DailyRewardPanel.RefreshUI += OnEnable;

            QualitySettings.vSyncCount = 1;
            FacebookManager.Init();
            UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());

            // The rewards button shows at once if real time is already known; otherwise
            // OnRealDateTimeUpdate shows it when the time arrives.
            if (RealDateTime.isInitialized)
            {
                daylyRewardsButton.SetActive(true);
            }

            // The handler is attached before InitTime is requested, so a time update that arrives
            // later still reaches it.
            RealDateTime.RealTimeWasUpdate += OnRealDateTimeUpdate;
            RealDateTime.InitTime();

            Application.runInBackground = true;

            Init();
            if (PlayerPrefs.HasKey("PlayerName"))
            {
                nameField.text = PlayerPrefs.GetString("PlayerName");
            }

            // Clears this object's own CanvasRenderer geometry.
            GetComponent<CanvasRenderer>().Clear();

            // Reference time for the 0.5 s click guard in OnSettingsButton.
            loadTime = Time.realtimeSinceStartup;

            // The isLogIn flag makes this Play Games block run only while the current save has not
            // recorded a sign-in.
            if (!Saver.GetCurrenetSave().isLogIn)
            {
                GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
                GooglePlayGames.PlayGamesPlatform.InitializeInstance(new GooglePlayGames.BasicApi.PlayGamesClientConfiguration
                        .Builder()
                        .EnableSavedGames()
                        .Build());
                GooglePlayGames.PlayGamesPlatform.Activate();
                if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() == false)
                {
                    // The flag is stored and saved before the authentication result is known, so
                    // this attempt is made once per save whether it succeeds or fails.
                    Saver.GetCurrenetSave().isLogIn = true;
                    GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((b, s) =>
                    {
                        if (b)
                        {
                            // Only a successful sign-in triggers the check for a newer cloud save.
                            Saver.cloudSave.CheckForNewSave();
                        }
                    }, false);
                    Saver.SaveSave(false);
                }
                else
                {
                    Saver.GetCurrenetSave().isLogIn = true;
                    Saver.SaveSave(false);
                }
            }
        }


        /// <summary>
        /// Public because it also serves as the RefreshUI callback and is called directly by
        /// OnLoadSuccess; it must cope with being called while the menu is already shown.
        /// </summary>
        public void OnEnable()
        {
            if (GameSettings.IsLoaded)
            {
                DrawScores();
            }

            // Before loading has finished there is nothing to replay; afterwards each call hides
            // the delayed elements and starts the staggered animation again.
            if (allLoaded)
            {
                foreach (Animator animator in deleyedInimation)
                {
                    animator.transform.localScale = Vector3.zero;
                }

                // StartCoroutine cannot run on an inactive object, so the restart is skipped when
                // the menu is hidden.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(StartAnimation());
                }
            }
        }

        private void OnDisable()
        {
            for (int i = 0; i < deleyedInimation.Length; i++)
            {
                deleyedInimation[i].enabled = false;
            }
        }

        /// <summary>
        /// Marks the process as started, turns queued level arguments into OnLoaded handlers, then
        /// finishes loading; CheckArguments must run first so OnLoadSuccess can see those handlers.
        /// </summary>
        public void Init()
        {
            if (!secondLaunch)
            {
                secondLaunch = true;
                needToUnsubscribe = true;
            }

            CheckArguments();
            OnLoadSuccess();
        }

        public void StartGame()
        {
            // Play is refused when there is no connection and a localized warning is shown; the
            // font size for the message comes from the localization entry.
            if (InternetStatusManager.CurrentStatus == InternetStatusManager.InternetStatus.Disconected || InternetStatusManager.IsAnyConnectionWay == false)
            {
                int fontSize;
                MessagePanel.Show(string.Empty, LocalizationManager.GetString("ConnectionWarning", out fontSize), fontSize, false);
                return;
            }

            Saver.GetCurrenetSave().CheckRent();
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Play");

            // An empty name field keeps whatever name was stored before.
            if (nameField.text != string.Empty)
            {
                PlayerPrefs.SetString("PlayerName", nameField.text);
            }

            AnaliticsManager.LogFaceBookEvent("Menu Play button");
            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect, true);
            UILayout.SetLayoutActive(UILayout.Layout.MainMenu, false);
        }

        public void OnCharacterShop()
        {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Character Shop");
            UILayout.SetLayoutActive(UILayout.Layout.CharacterShop, true);
            // The shop layout is activated before its panel's OnOpen is called, and the menu is
            // hidden afterwards.
            UILayout.GetLayout(UILayout.Layout.CharacterShop, typeof(CharacterPanel)).GetComponent<CharacterPanel>()
                .OnOpen();
            UILayout.SetLayoutActive(UILayout.Layout.MainMenu, false);
            AnaliticsManager.LogFaceBookEvent("Character Shop button");
        }

        public void OpenCoinShop()
        {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Coin Shop");
            AnaliticsManager.LogFaceBookEvent("Coin Shop button");

            UILayout.SetLayoutActive(UILayout.Layout.CoinShop, true);
            UILayout.SetLayoutActive(UILayout.Layout.MainMenu, false);
        }

        public void OnOtherGamesButton()
        {
            SoundManager.Play(SoundType.UiClick);
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "MoreFromUs");
            // The URL is read and trimmed now, and opened after the click delay.
            string url = GameSettings.Loaded.developerUrl.Trim();
            StartCoroutine(PlaySoundAndClick(() =>
            {
                Application.OpenURL(url);
            }));
        }

        public void OnPlayWithFriends()
        {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "SendMessage");
            // The messenger callback ignores its result.
            StartCoroutine(PlaySoundAndClick(() =>
            {
                MassangerController.SendMessage((bool b) => {});
            }));
        }

        public void OnSettingsButton()
        {
            // Clicks are ignored during the first 0.5 s after the menu loads.
            if (Time.realtimeSinceStartup - loadTime < 0.5f)
            {
                return;
            }
            SoundManager.Play(SoundType.UiClick);
            UILayout.SetLayoutActive(UILayout.Layout.Settings, true);
            UILayout.SetLayoutActive(UILayout.Layout.MainMenu, false);
        }

        public void OnInfoPanel()
        { 
            SoundManager.Play(SoundType.UiClick);

            UILayout.SetLayoutActive(UILayout.Layout.Info, true);
            UILayout.SetLayoutActive(UILayout.Layout.MainMenu, false);
        }

        /// <summary>
        /// Starts an offline match in the first configured offline arena, passed to the scene as
        /// the SettingsNumber argument.
        /// </summary>
        public void OnPlayOffline()
        {
            Saver.GetCurrenetSave().CheckRent();
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Offline");
            AnaliticsManager.LogFaceBookEvent("Menu Offline button");

            if (nameField.text != string.Empty)
            {
                PlayerPrefs.SetString("PlayerName", nameField.text);
            }

            var s = Saver.GetCurrenetSave();
            GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, ArenasSettings.Current.offlineArenas[0]);
            LoadingPanel.Instance.Show(true);
            SceneManager.LoadSceneAsync("OfflineArena");
            LoadingPanel.Instance.Show(true);
        }



        /// <summary>
        /// Does two things each frame: it blinks the hint image every 0.5 s while the name field is
        /// empty and unfocused, and it runs the play-button pulse.
        /// </summary>
        private void Update()
        {
            if (!nameField.isFocused && nameField.text == string.Empty)
            {
                if (blinkTime < Time.time)
                {
                    blinkTime = Time.time + 0.5f;
                    blinkImage.color = new Color(1, 1, 1, isBlink ? 0 : 1);
                    isBlink = !isBlink;
                }
            }
            else
            {
                // Once the field has text or focus, the hint is hidden once and then left alone.
                if (isBlink)
                {
                    blinkImage.color = new Color(1, 1, 1, 0);
                    isBlink = false;
                }
            }

            // Grow phase: progress goes from 0 to 1 over 0.375 s. For example, 0.1875 s after
            // startTime progress is 0.5 and the scale becomes 1 + 0.15 × 0.5 = 1.075. The scale
            // uses the progress from the previous frame.
            if (moveDownward)
            {
                if (progress < 1)
                {
                    foreach (RectTransform rect in startButton)
                    {
                        rect.localScale = new Vector3(1, 1, 1) * (1 + scaleFactor * progress);
                    }
                    progress = (Time.time - startTime) / (time / 2);
                }
                else
                {
                    // Switches to the shrink phase and restarts the clock for it.
                    moveForward = true;
                    moveDownward = false;
                    startTime = Time.time;
                }
            }

            if (moveForward)
            {
                if (progress > 0)
                {
                    foreach (RectTransform rect in startButton)
                    {
                        rect.localScale = new Vector3(1, 1, 1) * (1 + scaleFactor * progress);
                    }
                    // Shrink phase: progress falls from 1 to 0 over another 0.375 s.
                    progress = 1 - (Time.time - startTime) / (time / 2);
                }
                else
                {
                    // When the pulse ends the scale is reset to exactly 1, because the last
                    // computed progress may have overshot below 0.
                    moveForward = false;
                    foreach (RectTransform rect in startButton)
                    {
                        rect.localScale = new Vector3(1, 1, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Marks loading as done, refreshes the view, hides the loading panel and starts the intro
        /// animation. It then runs the queued OnLoaded handlers or, when none were queued, starts
        /// the play-button pulse, and finally caches ads. Any exception is logged and not passed on
        /// to Awake.
        /// </summary>
        private void OnLoadSuccess()
        {
            allLoaded = true;
            try
            {
                OnEnable();
                LoadingPanel.Instance.Show(false);
                if (allAnimator != null)
                {
                    StartCoroutine(StartAnimation());
                }
                else
                {
                    // Without animators the method stops here, skipping the OnLoaded handlers, the
                    // pulse and ad caching.
                    return;
                }

                if (OnLoaded.GetInvocationList().Length > 1)
                {
                    OnLoaded();
                }
                else
                {
                    startTime = Time.time;
                    moveDownward = true;
                }

                AdsManager.Instance.CacheVideoAd();
                AdsManager.Instance.CacheInterestial();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        public enum DisconnectCause
        {
            Timeout
        }

        /// <summary>
        /// Reads arguments with GetArgument(true) until it returns null. Only CharacterShop is
        /// acted on; other kinds are read and passed over.
        /// </summary>
        private void CheckArguments()
        {
            var argument = GameManager.Instance.GetArgument(true);
            while (argument != null)
            {
                switch ((GameManager.LevelArguments)argument.Value.Key)
                {
                    case GameManager.LevelArguments.CharacterShop:
                        {
                            LoadingPanel.Instance.Show(true);
                            // The optional SettingsNumber argument is captured now; the handler
                            // that uses it runs later, from OnLoadSuccess.
                            var number = GameManager.Instance.Find(GameManager.LevelArguments.SettingsNumber);

                            OnLoaded += () =>
                            {
                                UILayout.SetLayoutActive(UILayout.Layout.CharacterShop, true);
                                CharacterPanel character = UILayout.GetLayout(UILayout.Layout.CharacterShop, typeof(CharacterPanel)).GetComponent<CharacterPanel>();
                                if (character == null)
                                {
                                    // Falls back to a scene-wide search when the layout object has
                                    // no CharacterPanel component.
                                    character = FindObjectOfType<CharacterPanel>();
                                }

	                            if (number.HasValue == true)
	                            {
		                            character.OnOpen(false, (Location.LocationSettings) number.Value.Value);
	                            }
	                            else
	                            {
		                            character.OnOpen();
	                            }

                                UILayout.SetLayoutActive(UILayout.Layout.MainMenu, false);
                            };
                            break;
                        }
                }
                argument = GameManager.Instance.GetArgument(true);
            }
        }

        static Action<bool, string> onAuthentication;

        static Action onMatchFound;

        static Action onMatchStarted;

        static Action<bool> dismiss;

        /// <summary>
        /// Plays the click sound, then runs the action after 0.25 s of real time, so the delay
        /// holds even when Time.timeScale is 0.
        /// </summary>
        private IEnumerator PlaySoundAndClick(Action click)
        {
            SoundManager.Play(SoundType.UiClick);
            yield return new WaitForSecondsRealtime(0.25f);
            click();
        }

        /// <summary>
        /// The delayed animators wait on scaled time, unlike the realtime wait in
        /// PlaySoundAndClick.
        /// </summary>
        private IEnumerator StartAnimation()
        {
            for (int i = 0; i < allAnimator.Length; i++)
            {
                allAnimator[i].enabled = true;
            }

            foreach (Animator animation in deleyedInimation)
            {
                animation.enabled = true;
                yield return new WaitForSeconds(0.2f);
            }
        }

        public void OpenDebug()
		{
            UILayout.SetLayoutActive(UILayout.Layout.MainMenu, false);
            UILayout.SetLayoutActive(UILayout.Layout.DebugPanel, true);
        }

        public void LoadBubbles()
        {
            LoadingPanel.Instance.Show(true);
            SceneManager.LoadSceneAsync("Bubbles");
            LoadingPanel.Instance.Show(true);
        }

        public void DrawScores()
        {
            starsCount.text = Saver.GetCurrenetSave().Stars.ToString();
            trophyCount.text = Saver.GetCurrenetSave().Trophy.ToString();
        }

        /// <summary>
        /// Certain typed texts act as commands: a match is compared in lower case, acts on the
        /// current save or on an ads test screen, and then replaces the text with "OK". That reply
        /// matches no case, so a command does not fire twice.
        /// </summary>
        public void OnNameChanged()
        {
            switch (nameField.text.ToLower())
            {
                case "sendsave345":

                    bool success;
                    // On success the serialized save is sent as Base64 through ErrorSender; on
                    // failure the save is logged as JSON instead.
                    byte[] data = SaveSerializer.GetSerizalizedSave(Saver.GetCurrenetSave(), out success);
                    if (success)
                    {
                        ErrorSender.SendInfo("SendSave", Convert.ToBase64String(data));
                    }
                    else
                    {
                        Debug.LogError("Can't serialize save: " + JsonUtility.ToJson(Saver.GetCurrenetSave()));
                    }
                    nameField.text = "OK";
                    break;
                case "setdeveloperon7":
                    Saver.GetCurrenetSave().developer = true;
                    nameField.text = "OK";
                    break;
                case "setdeveloperoff":
                    Saver.GetCurrenetSave().developer = false;
                    nameField.text = "OK";
                    break;
                case "openadmobtest":
                    GoogleMobileAdsMediationTestSuite.Api.MediationTestSuite.Show("YOUR_ADMOB_APP_ID");
                    nameField.text = "OK";
                    break;
            }
        }

        private void OnRealDateTimeUpdate()
        {
            daylyRewardsButton.SetActive(true);
            // The unlock panel opens only when the daily rewards controller reports false, and
            // only on the first menu load: secondLaunch is already set by Init, while
            // needToUnsubscribe stays true until that first menu is destroyed.
            if (DaylyRewardsController.OnRealTimeWasFound() == false)
            {
                CharacterUnlockPanel.Show(transform, needToUnsubscribe);
            }
        }

        /// <summary>
        /// Detaches this instance from the static events so they do not call a destroyed menu.
        /// </summary>
        private void OnDestroy()
        { 
            RealDateTime.RealTimeWasUpdate -= OnRealDateTimeUpdate;
            DailyRewardPanel.RefreshUI -= OnEnable;
            // Clearing the flag means any later menu passes false to CharacterUnlockPanel.Show.
            if (needToUnsubscribe)
            {
                needToUnsubscribe = false;
            }
        }
    }
    namespace Main
    {
        /// <summary>
        /// Activates the main menu layout 0.5 s (scaled time) after its Start.
        /// </summary>
        public class MenuLoader : MonoBehaviour
        {
            private IEnumerator Start()
            {
                yield return new WaitForSeconds(0.5f);

                UILayout.SetLayoutActive(UILayout.Layout.MainMenu, true);
            }
        }
    }
}
