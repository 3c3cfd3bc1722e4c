/*
 * Drives one cell of a character shop grid: it shows the character's unlock badge, turns the
 * character into the current one when it is tapped while unlocked, and opens a detail popup with
 * the unlock action when it is tapped while locked. Initialize must run first, because it caches
 * the moving child RectTransform, its Animator and the parent canvas. InitState then sets the
 * cell's SelectState from the save. The SelectState field and the static selectedCharacter
 * together ensure that only one cell is green and marked current; SwitchState demotes the previous
 * holder. A successful unlock path writes to the save, calls SwitchState and OnBuy, then closes
 * the popup. The popup follows OpenState: Opening, then Open, then Closing. The animation hooks
 * advance it, and every real-button handler checks it first.
 */
using System;
using System.Collections;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Localization;
using static Io.Player.CharacterDatabase;
using Io.Sounds;
using Io.SocialExtentions;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Io.Ads;

namespace Io.UI
{
    /// <summary>
    /// Only pointer enter and exit are handled; a tap is recognised in OnPointerExit by comparing
    /// where the pointer left with where it was pressed.
    /// </summary>
    public class CharacterCell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Shared by all cells; set true when a detail popup starts opening, and while true
        /// OnCharacterSelect ignores every cell, so only one popup can be open at a time.
        /// </summary>
        public static bool isSelectCell;
        /// <summary>
        /// Shared by all cells: the one cell in the Current state, which SwitchState demotes when
        /// another cell becomes Current.
        /// </summary>
        private static CharacterCell selectedCharacter;

        [SerializeField] private Text idText;
        /// <summary>
        /// Serialized, so its starting value comes from the prefab; InitState compares against it
        /// before changing it, which makes that starting value matter.
        /// </summary>
        [SerializeField] private SelectState state;
        [SerializeField] private Image background;

        /// <summary>
        /// Badges shown on the grid cell itself; at most one is active, chosen by the character's
        /// buyMode, and all are hidden once the character is unlocked.
        /// </summary>
        [SerializeField] private GameObject buy;
        [SerializeField] private Text buyText;
        [SerializeField] private GameObject share;
        [SerializeField] private GameObject install;
        [SerializeField] private Image installIcon;
        [SerializeField] private GameObject invite;
        [SerializeField] private GameObject rate;
        [SerializeField] private GameObject tweet;

        /// <summary>
        /// Widgets of the detail popup; OnCharacterSelect only deactivates the buttons that do not
        /// match the buyMode and leaves the matching one as the prefab set it.
        /// </summary>
        [SerializeField] private Text detailText;
        [SerializeField] private GameObject realBuyButton;
        [SerializeField] private GameObject realShareButton;
        [SerializeField] private GameObject realInstallButton;
        [SerializeField] private GameObject realTweetButton;
        [SerializeField] private Image realInstallIcon;
        [SerializeField] private GameObject realInviteButton;
        [SerializeField] private GameObject realRateButton;
        /// <summary>
        /// Assigned in Initialize to the first child, which is the part that moves and animates;
        /// the cell's own transform stays in the grid.
        /// </summary>
        [HideInInspector] public RectTransform rectTransform;
        [SerializeField] private GameObject realCell;

        [SerializeField] private NewCharacterCell newCell;

        public string id;

        /// <summary>
        /// Each event starts with an empty handler, so the cell can raise it without a null check.
        /// </summary>
        public event Action<RectTransform> OnSelect = a => { };
        public event Action<RectTransform, Transform> OnClose = (a, b) => { };
        public event Action<string> OnBuy = a => { };

        /// <summary>
        /// Set only when InitState finds that this character is the rented one; SwitchState reads
        /// it on the demoted cell to decide whether the rent is cleared and the cell goes back to
        /// Close.
        /// </summary>
        private bool isRent;
        /// <summary>
        /// Static, so the first cell that initializes caches its parent canvas and every later cell
        /// reuses it; only WorldSizeToCanvas reads it.
        /// </summary>
        private static RectTransform canvasRect;
        private Character character;

        /// <summary>
        /// Binds the cell to a character and picks which badge to show. It must run before any
        /// selection or animation, because rectTransform, defaultParent and animator are only set
        /// at its end.
        /// </summary>
        public void Initialize(Character initCharacter, CharacterPanel panel)
        {
            idText.text = initCharacter.internalId;
            GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

            character = initCharacter;
            gameObject.name = initCharacter.internalId;

            if (canvasRect == null)
            {
                canvasRect = GetComponentInParent<Canvas>().transform as RectTransform;
            }

            // Each case turns off the five other badges and turns on the one that matches the
            // mode; any unknown mode throws.
            switch (initCharacter.buyMode)
            {
                case BuyMode.Stars:
                    share.SetActive(false);
                    install.SetActive(false);
                    invite.SetActive(false);
                    rate.SetActive(false);
                    tweet.SetActive(false);
                    buy.SetActive(true);
                    var size = 0;
                    // GetString returns the localized word and sets the font size through its out
                    // parameter, so with a cost of 250 the label reads the localized "Buy"
                    // followed by " 250".
                    buyText.text = string.Format("{0} {1}", LocalizationManager.GetString("Buy", out size), initCharacter.cost);
                    buyText.fontSize = size;
                    break;
                case BuyMode.Share:
                    buy.SetActive(false);
                    install.SetActive(false);
                    invite.SetActive(false);
                    rate.SetActive(false);
                    tweet.SetActive(false);
                    share.SetActive(true);
                    break;
                case BuyMode.Install:
                    share.SetActive(false);
                    buy.SetActive(false);
                    invite.SetActive(false);
                    rate.SetActive(false);
                    tweet.SetActive(false);
                    install.SetActive(true);
                    // Install-mode cells show the other app's icon from GameSettings, both on the
                    // badge and on the popup's install button.
                    var installSpriteSetting = GameSettings.Loaded.GetFor(character);
                    installIcon.sprite = installSpriteSetting.realSprite;
                    realInstallIcon.sprite = installSpriteSetting.realSprite;
                    break;
                case BuyMode.Invite:
                    share.SetActive(false);
                    buy.SetActive(false);
                    install.SetActive(false);
                    rate.SetActive(false);
                    tweet.SetActive(false);
                    invite.SetActive(true);
                    break;
                case BuyMode.Rate:
                    share.SetActive(false);
                    buy.SetActive(false);
                    install.SetActive(false);
                    invite.SetActive(false);
                    tweet.SetActive(false);
                    rate.SetActive(true);
                    break;
                case BuyMode.Tweet:
                    share.SetActive(false);
                    buy.SetActive(false);
                    install.SetActive(false);
                    invite.SetActive(false);
                    rate.SetActive(false);
                    tweet.SetActive(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            newCell.id = character.internalId;
            newCell.SetChar(false);

            // Child 0 is taken as the animated body. defaultParent is the cell's own transform and
            // is later passed through OnClose, while animator, even though it is serialized, is
            // replaced by the child's Animator.
            rectTransform = transform.GetChild(0).gameObject.GetComponent<RectTransform>();
            defaultParent = transform;
            animator = rectTransform.gameObject.GetComponent<Animator>();
        }

        /// <summary>
        /// Rebuilds only the Stars price label from the current localization and cost; other modes
        /// carry no price text.
        /// </summary>
        public void OnCostReload()
        {
            if (character.buyMode == BuyMode.Stars)
            {
                var size = 0;
                buyText.text = string.Format("{0} {1}", LocalizationManager.GetString("Buy", out size), character.cost);
                buyText.fontSize = size;
            }
        }

        /// <summary>
        /// Derives the cell's state from the save. Premium saves unlock every character. Otherwise
        /// the character is Close unless it is opened or rented, and the saved current character
        /// becomes Current only while no rent is active.
        /// </summary>
        public void InitState(Save save, Character newChar)
        {
            character = newChar;
            // Premium skips the install-icon refresh and the opened and rent checks; each cell is
            // Open, or Current if it is the saved character and no rent exists.
            if (save.premium)
            {
                state = SelectState.Open;
                if (character.id == save.currentCharacter)
                {
                    if (save.rentCharacter == null || !save.isRentCharacterExist)
                    {
                        state = SelectState.Current;
                        selectedCharacter = this;
                    }
                }

                SwitchState();
                return;
            }

            // Refreshed here as well as in Initialize, because InitState may receive a different
            // Character than Initialize did.
            if (character.buyMode == BuyMode.Install)
            {
                var installSetting = GameSettings.Loaded.GetFor(character);
                installIcon.sprite = installSetting.realSprite;
                realInstallIcon.sprite = installSetting.realSprite;
            }

            // A character that is not opened can still be Current if it is the active rented one;
            // that cell is also flagged isRent.
            if (!save.openedCharacters.Contains(character.id))
            {
                if (save.isRentCharacterExist && save.rentCharacter != null)
                {
                    if (save.rentCharacter.characterId == character.id)
                    {
                        isRent = true;
                        state = SelectState.Current;
                        selectedCharacter = this;
                    }
                    else
                    {
                        // If the cell is already Close, the method returns, and neither
                        // SwitchState nor the current-character check below runs.
                        if (state == SelectState.Close)
                            return;
                        state = SelectState.Close;
                    }
                }
                else
                {
                    if (state == SelectState.Close)
                        return;
                    state = SelectState.Close;
                }
            }
            else
            {
                // If the cell is already Open, the method returns here as well, which also skips
                // the current-character check below.
                if (state == SelectState.Open)
                    return;
                state = SelectState.Open;
            }

            // Reached for a newly opened or closed cell, or a rented one. A non-rented cell
            // becomes Current only if it is the saved character and no rent is active.
            if (character.id == save.currentCharacter)
            {
                if (save.rentCharacter == null || !save.isRentCharacterExist)
                {
                    state = SelectState.Current;
                    selectedCharacter = this;
                }
            }

            SwitchState();
        }

        /// <summary>
        /// Acts on a tap. A Current cell does nothing; an Open cell becomes current and is saved; a
        /// Close cell fills in the detail popup for its buyMode and starts the opening animation.
        /// </summary>
        public void OnCharacterSelect()
        {
            if (!CharacterPanel.IsInit)
            {
                return;
            }

            // Another cell's popup is opening or open, so this tap is dropped.
            if (isSelectCell)
            {
                return;
            }

            if (state == SelectState.Current)
                return;

            // SwitchState runs before SaveSave; it may demote a rented cell, which clears the rent
            // and saves, and then currentCharacter is saved again here.
            if (state == SelectState.Open)
            {
                SoundManager.Play(SoundType.OnSelect);
                state = SelectState.Current;
                var save = Saver.GetCurrenetSave();
                save.currentCharacter = character.id;
                SwitchState();
                Saver.SaveSave();
                return;
            }

            // The event label is "Character" plus internalId, a space and the mode name. Stars
            // leaves the mode name empty, so an id of "c1" logs "Characterc1 " for Stars and
            // "Characterc1 Share" for Share.
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.CharacterShop, "ButtonPressed", "Button", "Character" + character.internalId + " " + (character.buyMode == BuyMode.Stars ? string.Empty : character.buyMode.ToString()));
            switch (character.buyMode)
            {
                // Every case deactivates the real buttons of the five other modes and writes that
                // mode's localized text, size and font into detailText.
                case BuyMode.Stars:
                    realInstallButton.SetActive(false);
                    realShareButton.SetActive(false);
                    realInviteButton.SetActive(false);
                    realRateButton.SetActive(false);
                    realTweetButton.SetActive(false);
                    var size = 0;
                    // The Stars text is the only one with a placeholder: "%cost%" is replaced by
                    // the numeric cost.
                    detailText.text = LocalizationManager.GetString("BuyText", out size).Replace("%cost%", character.cost.ToString());
                    detailText.fontSize = size;
                    detailText.font = LocalizationManager.GetFont();
                    break;
                case BuyMode.Share:
                    realBuyButton.SetActive(false);
                    realInstallButton.SetActive(false);
                    realInviteButton.SetActive(false);
                    realRateButton.SetActive(false);
                    realTweetButton.SetActive(false);
                    var size2 = 0;
                    detailText.text = LocalizationManager.GetString("ShareText", out size2);
                    detailText.fontSize = size2;
                    detailText.font = LocalizationManager.GetFont();
                    break;
                case BuyMode.Install:
                    realBuyButton.SetActive(false);
                    realShareButton.SetActive(false);
                    realInviteButton.SetActive(false);
                    realRateButton.SetActive(false);
                    realTweetButton.SetActive(false);
                    var size3 = 0;
                    detailText.text = LocalizationManager.GetString("InstallText", out size3);
                    detailText.fontSize = size3;
                    detailText.font = LocalizationManager.GetFont();
                    break;
                case BuyMode.Invite:
                    realBuyButton.SetActive(false);
                    realShareButton.SetActive(false);
                    realInstallButton.SetActive(false);
                    realRateButton.SetActive(false);
                    realTweetButton.SetActive(false);
                    var size4 = 0;
                    detailText.text = LocalizationManager.GetString("InviteText", out size4);
                    detailText.fontSize = size4;
                    detailText.font = LocalizationManager.GetFont();
                    break;
                case BuyMode.Rate:
                    realBuyButton.SetActive(false);
                    realShareButton.SetActive(false);
                    realInstallButton.SetActive(false);
                    realInviteButton.SetActive(false);
                    realTweetButton.SetActive(false);
                    var s5 = 0;
                    detailText.text = LocalizationManager.GetString("RateUsText", out s5);
                    detailText.fontSize = s5;
                    detailText.font = LocalizationManager.GetFont();
                    break;
                case BuyMode.Tweet:
                    realBuyButton.SetActive(false);
                    realShareButton.SetActive(false);
                    realInstallButton.SetActive(false);
                    realInviteButton.SetActive(false);
                    realRateButton.SetActive(false);
                    var s6 = 0;
                    detailText.text = LocalizationManager.GetString("TweetText", out s6);
                    detailText.fontSize = s6;
                    detailText.font = LocalizationManager.GetFont();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // openState goes to Opening before the animation starts; the real-button handlers stay
            // inert until OnOpenAnimationEnd moves it to Open.
            isSelectCell = true;
            openState = OpenState.Opening;
            OnSelect(rectTransform);
            animator.SetTrigger("StartAnim");
            SoundManager.Play(SoundType.OnOpen);

            // DoAnimation yields before it first reads lastPosition, so the assignment on the next
            // line still sets the start point; the body slides from its current spot to (330,
            // -235).
            StartCoroutine(DoAnimation(new Vector2(330f, -235f)));
            lastPosition = rectTransform.anchoredPosition;
        }

        private Vector2 lastPosition;

        /// <summary>
        /// Runs only when the popup is fully open.
        /// </summary>
        public void OnCloseButton()
        {
            if (openState == CharacterCell.OpenState.Open)
            {
                SoundManager.Play(SoundType.OnOpen);
                openState = OpenState.Closing;
                // The target is the old start point, captured as the argument. lastPosition is
                // then overwritten with the current spot, which the coroutine reads as its start
                // after its first yield, so the body slides back.
                StartCoroutine(DoAnimation(lastPosition));
                lastPosition = rectTransform.anchoredPosition;
                animator.SetTrigger("StopAnim");
            }
        }

        /// <summary>
        /// Unlocks with stars when the balance covers the cost; otherwise it plays the fail sound
        /// and flashes the button red.
        /// </summary>
        public void OnRealBuyButton()
        {
            if (openState != OpenState.Open)
                return;

            if (character.buyMode == BuyMode.Stars)
            {
                var save = Saver.GetCurrenetSave();
                // An exact balance is enough: 100 stars with a cost of 100 leaves 0 and passes,
                // while 99 fails.
                if (save.Stars - character.cost >= 0)
                {
                    save.RemoveStars(character.cost);
                    AnaliticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", character.cost, "Chracters", character.internalId);
                    save.openedCharacters.Add(character.id);
                    save.currentCharacter = character.id;
                    Saver.SaveSave();
                    state = SelectState.Current;
                    SwitchState();
                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.CharacterShop, "ButtonPressed", "Button", "Character" + character.internalId + " " + (character.buyMode == BuyMode.Stars ? string.Empty : character.buyMode.ToString()) + " unlocked");
                    SoundManager.Play(SoundType.OnBuy);
                    OnBuy(character.id);
                    // openState is still Open at this point, so OnCloseButton goes on to run the
                    // closing animation.
                    OnCloseButton();
                    return;
                }

                SoundManager.Play(SoundType.OnCantBuy);
                StartCoroutine(CantBuyAnimation(realBuyButton.GetComponent<Image>()));
            }
        }

        /// <summary>
        /// Needs two asynchronous steps to succeed, a Facebook login and then a share; a failure at
        /// either step gives the same fail sound and red flash.
        /// </summary>
        public void OnRealShareButton()
        {
            if (openState != OpenState.Open)
                return;

            FacebookManager.LoggIn(b =>
            {
                if (b)
                {
                    FacebookManager.Share(s =>
                    {
                        if (s)
                        {
                            var save = Saver.GetCurrenetSave();
                            save.openedCharacters.Add(character.id);
                            save.currentCharacter = character.id;
                            Saver.SaveSave();
                            state = SelectState.Current;
                            SwitchState();
                            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.CharacterShop, "ButtonPressed", "Button", "Character" + character.internalId + " " + (character.buyMode == BuyMode.Stars ? string.Empty : character.buyMode.ToString()) + " unlocked");
                            SoundManager.Play(SoundType.OnBuy);
                            OnBuy(character.id);
                            OnCloseButton();
                        }
                        else
                        {
                            SoundManager.Play(SoundType.OnCantBuy);
                            StartCoroutine(CantBuyAnimation(realShareButton.GetComponent<Image>()));
                        }
                    });
                }
                else
                {
                    SoundManager.Play(SoundType.OnCantBuy);
                    StartCoroutine(CantBuyAnimation(realShareButton.GetComponent<Image>()));
                }
            });
        }

        /// <summary>
        /// If the other app, identified by the character's installAndroidGame, is already
        /// installed, the character unlocks at once; otherwise its store URL is opened, and
        /// OnApplicationFocus checks again when the game regains focus.
        /// </summary>
        public void OnRealInstallButton()
        {
            if (openState != OpenState.Open)
                return;

            string appId = character.installAndroidGame;
            string url = character.installAndroidUrl;

            if (InstalledApplication.IsAppInstalled(appId))
            {
                var save = Saver.GetCurrenetSave();
                save.openedCharacters.Add(character.id);
                save.currentCharacter = character.id;
                Saver.SaveSave();
                state = SelectState.Current;
                SwitchState();
                SoundManager.Play(SoundType.OnBuy);
                AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.CharacterShop, "ButtonPressed", "Button", "Character" + character.internalId + " " + (character.buyMode == BuyMode.Stars ? string.Empty : character.buyMode.ToString()) + " unlocked");
                OnBuy(character.id);
                OnCloseButton();
            }
            else
            {
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// Same flow as the share button, but after the Facebook login it sends a message through
        /// MassangerController instead of sharing.
        /// </summary>
        public void OnRealInviteButton()
        {
            if (openState != OpenState.Open)
                return;

            FacebookManager.LoggIn(b =>
            {
                if (b)
                {
                    MassangerController.SendMessage(s =>
                    {
                        if (s)
                        {
                            var save = Saver.GetCurrenetSave();
                            save.openedCharacters.Add(character.id);
                            save.currentCharacter = character.id;
                            Saver.SaveSave();
                            state = SelectState.Current;
                            SwitchState();
                            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.CharacterShop, "ButtonPressed", "Button", "Character" + character.internalId + " " + (character.buyMode == BuyMode.Stars ? string.Empty : character.buyMode.ToString()) + " unlocked");
                            SoundManager.Play(SoundType.OnBuy);
                            OnBuy(character.id);
                            OnCloseButton();
                        }
                        else
                        {
                            SoundManager.Play(SoundType.OnCantBuy);
                            StartCoroutine(CantBuyAnimation(realInviteButton.GetComponent<Image>()));
                        }
                    });
                }
                else
                {
                    SoundManager.Play(SoundType.OnCantBuy);
                    StartCoroutine(CantBuyAnimation(realInviteButton.GetComponent<Image>()));
                }
            });
        }

        /// <summary>
        /// A successful rating unlocks the character unless RatePanel already added it to
        /// openedCharacters, and makes it current.
        /// </summary>
        public void OnRealRateButton()
        {
            // Ignores presses until the popup has finished opening; RatePanel then reports through
            // the callback whether the rating counts.
            if (openState != OpenState.Open)
                return;

            RatePanel.DoWithowtShow(b =>
            {
                if (b)
                {
                    var save = Saver.GetCurrenetSave();
                    if (!save.openedCharacters.Contains(character.id))
                        save.openedCharacters.Add(character.id);
                    save.currentCharacter = character.id;
                    Saver.SaveSave();
                    state = SelectState.Current;
                    SwitchState();
                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.CharacterShop, "ButtonPressed", "Button", "Character" + character.internalId + " " + (character.buyMode == BuyMode.Stars ? string.Empty : character.buyMode.ToString()) + " unlocked");
                    SoundManager.Play(SoundType.OnBuy);
                    OnBuy(character.id);
                    OnCloseButton();
                }
                else
                {
                    SoundManager.Play(SoundType.OnCantBuy);
                    StartCoroutine(CantBuyAnimation(realRateButton.GetComponent<Image>()));
                }
            });
        }

        /// <summary>
        /// Shows a gray press flash right away, then composes a tweet, logging in first if there is
        /// no Twitter session. Only a successful compose unlocks.
        /// </summary>
        public void OnRealTweetButton()
        {
            if (openState != OpenState.Open)
                return;

            StartCoroutine(PushAnimation(realTweetButton.GetComponent<Image>()));
            // Both the compose result and the login error hide the LoadingPanel before they react.
            Action<bool> onCompose = (b) =>
            {
                LoadingPanel.Instance.Show(false);
                if (b)
                {
                    var save = Saver.GetCurrenetSave();
                    save.openedCharacters.Add(character.id);
                    save.currentCharacter = character.id;
                    Saver.SaveSave();
                    state = SelectState.Current;
                    SwitchState();
                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.CharacterShop, "ButtonPressed", "Button", "Character" + character.internalId + " " + (character.buyMode == BuyMode.Stars ? string.Empty : character.buyMode.ToString()) + " unlocked");
                    SoundManager.Play(SoundType.OnBuy);
                    OnBuy(character.id);
                    OnCloseButton();
                }
                else
                {
                    SoundManager.Play(SoundType.OnCantBuy);
                    StartCoroutine(CantBuyAnimation(realTweetButton.GetComponent<Image>()));
                }
            };

            if (Twitter.Session == null)
            {
                Twitter.LogIn(session =>
                {
                    // The tweet text is the configured tweet, two spaces, then the app link; the
                    // image comes from the same facebookSettings.
                    Twitter.Compose(session, GameSettings.Loaded.facebookSettings.image, GameSettings.Loaded.facebookSettings.tweet + "  " + GameSettings.Loaded.facebookSettings.applink, new string[] { }, onCompose);
                }, error =>
                {
                    LoadingPanel.Instance.Show(false);
                    SoundManager.Play(SoundType.OnCantBuy);
                    StartCoroutine(CantBuyAnimation(realTweetButton.GetComponent<Image>()));
                });
            }
            else
            {
                Twitter.Compose(Twitter.Session, GameSettings.Loaded.facebookSettings.image, GameSettings.Loaded.facebookSettings.tweet + "  " + GameSettings.Loaded.facebookSettings.applink, new string[] { }, onCompose);
            }
        }

        /// <summary>
        /// Raises OnClose only during Closing, handing over the body and the cell's own transform.
        /// </summary>
        public void OnOpenAnimationBegin()
        {
            if (openState == OpenState.Closing)
                OnClose(rectTransform, defaultParent);
        }

        /// <summary>
        /// This is the only place openState becomes Open, which unlocks the real-button handlers.
        /// </summary>
        public void OnOpenAnimationEnd()
        {
            if (openState == OpenState.Opening)
                openState = OpenState.Open;
        }

        /// <summary>
        /// Marks the cell unlocked without changing the save.
        /// </summary>
        public void MakeOpen()
        {
            state = SelectState.Open;
            SwitchState();
        }

        /// <summary>
        /// Applies state to the visuals. Current first demotes the previous selectedCharacter: a
        /// rented one has its rent cleared in the save and returns to Close, any other becomes
        /// Open. Then the badges are hidden and the background turns green. Open hides all badges
        /// on white; Close shows the mode's badge on white.
        /// </summary>
        private void SwitchState()
        {
            switch (state)
            {
                case SelectState.Current:
                    if (selectedCharacter != null && selectedCharacter != this)
                    {
                        if (selectedCharacter.isRent)
                        {
                            Saver.GetCurrenetSave().rentCharacter = null;
                            Saver.GetCurrenetSave().isRentCharacterExist = false;
                            Saver.SaveSave();
                            selectedCharacter.state = SelectState.Close;
                        }
                        else
                        {
                            selectedCharacter.state = SelectState.Open;
                        }

                        // The demoted cell is now Open or Close, so this nested call cannot reach
                        // the Current branch and recurse further.
                        selectedCharacter.SwitchState();
                    }

                    // Assigned after the demotion; a cell that is already selectedCharacter (as
                    // InitState sets it) is not demoted.
                    selectedCharacter = this;
                    buy.SetActive(false);
                    install.SetActive(false);
                    share.SetActive(false);
                    invite.SetActive(false);
                    rate.SetActive(false);
                    tweet.SetActive(false);
                    background.color = new Color(0.27f, 0.91f, 0.24f);
                    break;
                case SelectState.Open:
                    buy.SetActive(false);
                    install.SetActive(false);
                    invite.SetActive(false);
                    share.SetActive(false);
                    rate.SetActive(false);
                    tweet.SetActive(false);
                    background.color = Color.white;
                    break;
                // A locked cell shows exactly one badge, the one for its buyMode, and an unknown
                // mode throws.
                case SelectState.Close:
                    background.color = Color.white;
                    switch (character.buyMode)
                    {
                        case BuyMode.Stars:
                            buy.SetActive(true);
                            invite.SetActive(false);
                            install.SetActive(false);
                            share.SetActive(false);
                            rate.SetActive(false);
                            tweet.SetActive(false);
                            break;
                        case BuyMode.Share:
                            share.SetActive(true);
                            invite.SetActive(false);
                            buy.SetActive(false);
                            install.SetActive(false);
                            rate.SetActive(false);
                            tweet.SetActive(false);
                            break;
                        case BuyMode.Install:
                            install.SetActive(true);
                            invite.SetActive(false);
                            buy.SetActive(false);
                            share.SetActive(false);
                            rate.SetActive(false);
                            tweet.SetActive(false);
                            break;
                        case BuyMode.Invite:
                            invite.SetActive(true);
                            install.SetActive(false);
                            buy.SetActive(false);
                            share.SetActive(false);
                            rate.SetActive(false);
                            tweet.SetActive(false);
                            break;
                        case BuyMode.Rate:
                            rate.SetActive(true);
                            invite.SetActive(false);
                            install.SetActive(false);
                            buy.SetActive(false);
                            share.SetActive(false);
                            tweet.SetActive(false);
                            break;
                        case BuyMode.Tweet:
                            rate.SetActive(false);
                            invite.SetActive(false);
                            install.SetActive(false);
                            buy.SetActive(false);
                            share.SetActive(false);
                            tweet.SetActive(true);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Moves the body linearly over 0.5 s of Time.time from lastPosition to newPosition.
        /// lastPosition is read every frame, not captured at the start.
        /// </summary>
        private IEnumerator DoAnimation(Vector2 newPosition)
        {
            var startMovingPosition = Time.time;
            var progress = Time.time - startMovingPosition;
            while (progress < 0.5f)
            {
                yield return null;
                // t is progress / 0.5, so after 0.25 s the body is halfway.
                rectTransform.anchoredPosition = Vector2.Lerp(lastPosition, newPosition, progress / 0.5f);
                progress = Time.time - startMovingPosition;
            }

            // Snaps to the exact target, because the last frame inside the loop usually falls
            // short of t = 1.
            rectTransform.anchoredPosition = newPosition;
        }

        /// <summary>
        /// Tints the button toward red for 0.25 s, then back toward white until 0.5 s, and ends on
        /// pure white.
        /// </summary>
        private IEnumerator CantBuyAnimation(Image buttonImage)
        {
            var startAnimTime = Time.time;
            var progress = Time.time - startAnimTime;
            while (progress < 0.25f)
            {
                yield return null;
                // Each frame lerps from the current colour rather than a fixed start, and t =
                // progress / 0.5 stays at or below 0.5 in this phase; at 0.1 s the colour moves
                // 20% of the remaining distance toward red.
                buttonImage.color = Color.Lerp(buttonImage.color, Color.red, progress / 0.5f);
                progress = Time.time - startAnimTime;
            }

            // The second phase continues the same clock, so t runs from 0.5 up to 1 as the colour
            // heads back to white.
            while (progress < 0.5f)
            {
                yield return null;
                buttonImage.color = Color.Lerp(buttonImage.color, Color.white, progress / 0.5f);
                progress = Time.time - startAnimTime;
            }

            buttonImage.color = Color.white;
        }

        /// <summary>
        /// The same two-phase timing as CantBuyAnimation, but with gray; the tweet button uses it
        /// as press feedback.
        /// </summary>
        private IEnumerator PushAnimation(Image buttonImage)
        {
            var startAnimTime = Time.time;
            var progress = Time.time - startAnimTime;
            while (progress < 0.25f)
            {
                yield return null;
                buttonImage.color = Color.Lerp(buttonImage.color, Color.gray, progress / 0.5f);
                progress = Time.time - startAnimTime;
            }

            while (progress < 0.5f)
            {
                yield return null;
                buttonImage.color = Color.Lerp(buttonImage.color, Color.white, progress / 0.5f);
                progress = Time.time - startAnimTime;
            }

            buttonImage.color = Color.white;
        }

        /// <summary>
        /// The event object from the last pointer enter; OnPointerExit reads its press position.
        /// </summary>
        private PointerEventData oldData;

        /// <summary>
        /// Counts a tap when the pointer leaves within a square distance of 200 from the press,
        /// which is about 14.1 pixels; a longer drag does not select.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if ((eventData.position - oldData.pressPosition).sqrMagnitude < 200)
            {
                OnCharacterSelect();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            oldData = eventData;
        }

        /// <summary>
        /// Treats the sprite's world size (pixel rect divided by pixelsPerUnit) as a world point,
        /// projects it through the main camera to viewport space, and maps that to canvas units
        /// with the centre at 0.
        /// </summary>
        private Vector2 WorldSizeToCanvas(Sprite sprite)
        {
            var worldSize = sprite.rect.size / sprite.pixelsPerUnit;
            var viewportWorldPos = Camera.main.WorldToViewportPoint(worldSize);
            // Viewport 0.5 maps to 0; with a canvas 1080 wide, viewport x 0.75 gives 0.75 × 1080 −
            // 540 = 270.
            return new Vector2(viewportWorldPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
                viewportWorldPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
        }

        /// <summary>
        /// Serialized, but Initialize overwrites it with the Animator on the child body.
        /// </summary>
        [SerializeField] private Animator animator;
        /// <summary>
        /// Defaults to Opening, the first enum value, so no real button reacts before an open
        /// animation has ended.
        /// </summary>
        private OpenState openState;

        public enum OpenState
        {
            Opening,
            Open,
            Closing
        }

        public enum SelectState
        {
            Current,
            Open,
            Close,
        }

        /// <summary>
        /// Serialized, but Initialize sets it to the cell's own transform.
        /// </summary>
        [SerializeField] private Transform defaultParent;

        /// <summary>
        /// Unity calls this on focus changes. When focus returns while this cell's install popup is
        /// open, it checks again whether the other app is now installed and unlocks the same way
        /// the install button does. Here the app id comes from the GameSettings entry's gameId, not
        /// from the character's installAndroidGame.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus && isSelectCell && openState == OpenState.Open && character.buyMode == BuyMode.Install)
            {
                var installSpriteSetting = GameSettings.Loaded.GetFor(character);
                if (InstalledApplication.IsAppInstalled(installSpriteSetting.gameId))
                {
                    var save = Saver.GetCurrenetSave();
                    save.openedCharacters.Add(character.id);
                    save.currentCharacter = character.id;
                    Saver.SaveSave();
                    state = SelectState.Current;
                    SwitchState();
                    SoundManager.Play(SoundType.OnBuy);
                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.CharacterShop, "ButtonPressed", "Button", "Character" + character.internalId + " " + (character.buyMode == BuyMode.Stars ? string.Empty : character.buyMode.ToString()) + " unlocked");
                    OnBuy(character.id);
                    OnCloseButton();
                }
            }
        }
    }
}
