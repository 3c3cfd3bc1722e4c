/*
 * Shows one day of a daily reward list and moves it through the states Last, Current, Next and
 * Future. Init fills the day label and the reward view and then applies the starting state. Later
 * calls to ChangeState first undo the old state's visuals and then apply the new one. Entering
 * Current grants the reward, stamps the claim time in the save and plays an animation that lifts
 * the cell out of the scroll list and back into a placeholder. Its neighbours then become Last and
 * Next. A Next cell counts down to one day after the last claim and makes itself Current when the
 * time runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Io.Ads;
using Io.DailyRewards.Data;
using Io.Helpers;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Localization;
using Io.Sounds;
using Io.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Io.DailyRewards
{
    public class DailyRewardCell : MonoBehaviour
    {
        /// <summary>
        /// Shared by all cells: set when a cell's open animation starts and cleared when Move
        /// finishes.
        /// </summary>
        public static bool IsAnimNow { get; protected set; }

        public enum DailyTimeType
        {
            Last,
            Current,
            Next,
            Future
        }

        [SerializeField] private Text dayText;

        [Space(10)] [SerializeField] private GameObject lockBanner;
        [SerializeField] private Text tomorrowObj;
        [SerializeField] private GameObject lockObj;

        [Space(10)] [SerializeField] private GameObject coinsRevard;
        [SerializeField] private FontFromTexture coinsCount;

        [Space(10)] [SerializeField] private GameObject charRevard;
        [SerializeField] private NewCharacterCell charCell;

        [SerializeField] private Material grayscaleMaterial;
        [SerializeField] private Button closeButton;
        [SerializeField] private GameObject particles;
        [SerializeField] private GameObject blow;

        private DailyReward reward;
        /// <summary>
        /// ChangeState reads this first to undo the previous state's visuals before replacing it.
        /// </summary>
        private DailyTimeType currenTimeType;
        private bool isInitialized;
        private DailyRewardPanel mainPanel;

        /// <summary>
        /// Day index within the current cycle, used for the label and as the analytics event id.
        /// </summary>
        private int currentDay;

        private void OnEnable()
        {
            // When the Current cell is enabled again, its particle effects are hidden.
            if (isInitialized && currenTimeType == DailyTimeType.Current)
            {
                particles.SetActive(false);
                blow.SetActive(false);
            }
        }

        public void Init(DailyTimeType timeType, DailyReward dailyReward, int day, DailyRewardPanel panel)
        {
            currentDay = day;
            mainPanel = panel;
            currenTimeType = timeType;
            int fontSize;
            // The shown day is the cycle times 30, plus the index, plus 1; cycle 1 and index 4
            // show 35.
            dayText.text = LocalizationManager.GetString("Day", out fontSize) + " " + (Saver.GetCurrenetSave().daylyCicle * 30 + day + 1);
            dayText.fontSize = fontSize;
            reward = dailyReward;
            InitializeRevard(dailyReward);
            // isInitialized is still false here, so this first call skips the teardown of a
            // previous state and only applies timeType.
            ChangeState(timeType);
            isInitialized = true;
        }

        private void GetRevard(DailyReward dailyReward, int day)
        {
            #region analytics
            AnaliticsManager.LogFaceBookEvent("Daily reward recive");
            #endregion
            switch (dailyReward.type)
            {
                case DailyRewardType.Coins:
                    // The reward string is parsed as an integer count, so a non-numeric value
                    // throws FormatException before anything is saved.
                    int count = Int32.Parse(dailyReward.revard);
                    Saver.GetCurrenetSave().Stars += count;
                    MainMenu menu = FindObjectOfType<MainMenu>();
                    if (menu != null)
                    {
                        menu.DrawScores();
                    }
                    
                    UI.EndGame.BaseEndGame.UpdateStarsFromDayly();
                    #region analytics
                    AnaliticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", count, 
                        "DaylyRewards", day.ToString());
#endregion
                    break;
                case DailyRewardType.Character:
                    // The character id is added only if absent, so a repeated grant adds no
                    // duplicate.
                    if (!Saver.GetCurrenetSave().openedCharacters.Contains(dailyReward.revard))
                    {
                        Saver.GetCurrenetSave().openedCharacters.Add(dailyReward.revard);
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            // Marks the reward object as received and writes the save.
            dailyReward.recived = true;

            Saver.SaveSave();
        }

        private void InitializeRevard(DailyReward dailyReward)
        {
            switch (dailyReward.type)
            {
                case DailyRewardType.Coins:
                    coinsRevard.SetActive(true);
                    coinsCount.Text = dailyReward.revard;
                    break;
                case DailyRewardType.Character:
                    charRevard.SetActive(true);
                    charCell.id = dailyReward.revard;
                    charCell.SetChar();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ShowAnim(bool moveToCell)
        {
            IsAnimNow = true;
            Action act = () =>
            {
                Transform last = null;
                // Neighbours are picked by fixed sibling indices: if child 0 is another object, it
                // is taken as the previous cell and child 2 as the next; otherwise child 1 is the
                // next cell.
                if (transform.parent.childCount >= 1)
                {
                    last = transform.parent.GetChild(0);
                }

                DailyRewardCell lastCell = null;
                DailyRewardCell nextCell = null;

                if (last != null && last != transform)
                {
                    lastCell = last.gameObject.GetComponent<DailyRewardCell>();
                    if (transform.parent.childCount >= 3)
                    {
                        nextCell = transform.parent.GetChild(2).gameObject.GetComponent<DailyRewardCell>();
                    }
                }
                else if (transform.parent.childCount >= 2)
                    nextCell = transform.parent.GetChild(1).gameObject.GetComponent<DailyRewardCell>();
                
                // Scrolling stays off until Move turns it back on at the end of the animation.
                GetComponentInParent<ScrollRect>().horizontal = false;
                // An empty Holder of the same size takes the cell's sibling slot, so the list
                // keeps its gap; Move later puts the cell back into it.
                GameObject temp = new GameObject("Holder");
                var tempHolderRect = temp.AddComponent<RectTransform>();
                var rect = GetComponent<RectTransform>();
                tempHolderRect.sizeDelta = rect.sizeDelta;
                tempHolderRect.SetParent(rect.parent);
                tempHolderRect.SetSiblingIndex(rect.GetSiblingIndex());
                tempHolderRect.localScale = new Vector3(1f,1f,1f);
                var cahcedHolder = transform.parent.parent.parent;
                // The cell is reparented three levels up so it can move outside the scroll
                // content.
                rect.SetParent(cahcedHolder);
                GetComponent<Animation>().Play("OpenDayly");
                StartCoroutine(Move(rect, tempHolderRect, cahcedHolder as RectTransform, lastCell, nextCell));
            };

            if (moveToCell)
            {
                // With moveToCell, the action goes to the panel's MoveTo coroutine together with
                // this cell's sibling index instead of running at once.
                StartCoroutine(mainPanel.MoveTo(transform.GetSiblingIndex(), new List<Action> { act }));
            }else{
                act();
            }
        }

        private void Update()
        {
            if (currenTimeType == DailyTimeType.Next)
            {
                // Ticks of the last claim, which ChangeState saves when a cell enters Current.
                DateTime tempDtInGameTimeDaily = new DateTime(Saver.GetCurrenetSave().lastInGameTimeDaily);

                TimeSpan showTimeDifferenceTemp =
                    (tempDtInGameTimeDaily.Add(new TimeSpan(1, 0, 0, 0)) - RealDateTime.Now);
                // Shows the remaining time of the day after the last claim; with 9 hours 59
                // minutes 30 seconds left it reads 09:59:30.
                tomorrowObj.text = string.Format("{0:D2}:{1:D2}:{2:D2}", showTimeDifferenceTemp.Hours,
                    showTimeDifferenceTemp.Minutes,
                    showTimeDifferenceTemp.Seconds);
                // Once less than a second remains and the real clock is initialized, the cell
                // becomes Current and the list scrolls to it.
                if (showTimeDifferenceTemp.TotalSeconds < 1 && RealDateTime.isInitialized)
                {
                    SoundManager.Play(SoundType.OnOpenDayly);
                    ChangeState(DailyTimeType.Current, true);
                }
            }
        }

        public void ChangeState(DailyTimeType newState, bool moveToCell = false)
        {
            if (isInitialized)
            {
                // Teardown of the old state: listeners are cleared, the lock visuals turned on and
                // the button disabled; the switch then undoes the parts specific to that state.
                closeButton.onClick.RemoveAllListeners();
                lockObj.SetActive(true);
                lockBanner.SetActive(true);
                closeButton.enabled = false;
                switch (currenTimeType)
                {
                    case DailyTimeType.Last:
                        Image[] imags = GetComponentsInChildren<Image>();
                        foreach (var img in imags)
                        {
                            img.material = null;
                        }
                        break;
                    case DailyTimeType.Current:
                        var anim = GetComponent<Animation>();
                        // Playing from time 0 at speed 0 and then stopping resets the clip to its
                        // first frame; the speed is restored for the next play.
                        anim["OpenDayly"].time = 0;
                        anim["OpenDayly"].speed = 0;
                        anim.Play("OpenDayly");
                        anim.Stop();
                        anim["OpenDayly"].speed = 1;
                        break;
                    case DailyTimeType.Next:
                        tomorrowObj.gameObject.SetActive(false);
                        break;
                    case DailyTimeType.Future:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }


            currenTimeType = newState;
            switch (currenTimeType)
            {
                case DailyTimeType.Last:
                    Image[] imags = GetComponentsInChildren<Image>();
                    foreach (var img in imags)
                    {
                        img.material = grayscaleMaterial;
                    }
                    lockBanner.SetActive(false);
                    lockObj.SetActive(false);
                    break;
                case DailyTimeType.Current:
                    // Closing after a character reward also makes that character the current one.
                    closeButton.onClick.AddListener(() =>
                    {
                        if (reward.type == DailyRewardType.Character)
                        {
                            Saver.GetCurrenetSave().currentCharacter = reward.revard;
                        }
                        mainPanel.Close();
                    });
                    ShowAnim(moveToCell);
                    // The save delay is set to -100 and the claim time is stamped before
                    // GetRevard, which saves again after granting; every entry into Current runs
                    // this grant.
                    Save save = Saver.GetCurrenetSave();
                    save.delayInGameOverToShowDailyInMenu = -100;
                    save.lastInGameTimeDaily = RealDateTime.Now.Ticks;
                    Saver.SaveSave();
                    GetRevard(reward, currentDay);
                    break;
                case DailyTimeType.Next:
                    lockBanner.SetActive(true);
                    tomorrowObj.gameObject.SetActive(true);
                    lockObj.SetActive(false);
                    // Next and Future cells keep the button enabled only so that it plays the
                    // cannot-buy sound.
                    closeButton.enabled = true;
                    closeButton.onClick.AddListener(() => { SoundManager.Play(SoundType.OnCantBuy); });
                    break;
                case DailyTimeType.Future:
                    lockBanner.SetActive(true);
                    lockObj.SetActive(true);
                    closeButton.enabled = true;
                    closeButton.onClick.AddListener(() => { SoundManager.Play(SoundType.OnCantBuy); });
                    break;
            }
        }

        private IEnumerator Move(RectTransform selfRect, RectTransform tempHolder, RectTransform holder, DailyRewardCell prev, DailyRewardCell next)
        {
            // The anchors change to the centre and the world position is then restored, so the
            // anchor change does not move the cell.
            Vector2 initialPosition = selfRect.position;
            selfRect.anchorMin = new Vector2(0.5f, 0.5f);
            selfRect.anchorMax = new Vector2(0.5f, 0.5f);
            selfRect.position = initialPosition;
            float startTime = Time.time;
            Vector2 zeroPos = holder.TransformPoint(new Vector2(0, -30));
            // Lerping from the current position with a rising fraction gives an ease-out move,
            // over 0.5 seconds, to a point 30 units below the holder's origin.
            while (Time.time - startTime < 0.5f)
            {
                yield return null;
                selfRect.position =
                    Vector2.Lerp(selfRect.position, zeroPos, (Time.time - startTime) / 0.5f);
            }
            selfRect.position = zeroPos;
            // Holds there for 1.35 real-time seconds in total.
            yield return new WaitForSecondsRealtime(1f);
            yield return new WaitForSecondsRealtime(0.35f);
            zeroPos = tempHolder.TransformPoint(new Vector2(0, 0));
            startTime = Time.time;

            while (Time.time - startTime < 0.2125f)
            {
                yield return null;
                selfRect.position =
                    Vector2.Lerp(selfRect.position, initialPosition, (Time.time - startTime) / 0.2125f);
                // Scale eases from 1.6 back to 1 over 0.2125 seconds while the cell moves back
                // toward its start.
                selfRect.localScale =
                    Vector2.Lerp(new Vector2(1.6f, 1.6f), new Vector2(1, 1), (Time.time - startTime) / 0.2125f);
            }

            // The cell snaps to the placeholder's origin and is reparented into it with zero
            // offset and unit scale; then scrolling, the button and IsAnimNow are restored.
            selfRect.position = zeroPos;
            selfRect.SetParent(tempHolder);
            selfRect.anchoredPosition = new Vector2(0, 0);
            selfRect.localScale = Vector3.one;
            GetComponentInParent<ScrollRect>().horizontal = true;
            closeButton.enabled = true;
            IsAnimNow = false;
            ChangeNeighborsState(prev, next);
        }

        private void ChangeNeighborsState(DailyRewardCell prev, DailyRewardCell next)
        {
            if (prev != null)
            {
                if (prev.currenTimeType == DailyTimeType.Current)
                {
                    // A previous cell moves to Last only if it is still in Current.
                    prev.ChangeState(DailyTimeType.Last);
                }
            }

            // Set directly rather than through ChangeState, so the reward is not granted again.
            currenTimeType = DailyTimeType.Current;

            if (next != null)
            {
                // The next cell always moves to Next, which starts its countdown.
                next.ChangeState(DailyTimeType.Next);
            }
        }
    }
}
