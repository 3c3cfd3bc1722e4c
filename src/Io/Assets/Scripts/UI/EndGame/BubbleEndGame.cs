/*
 * Shows the end screen for the bubble mode and credits its reward. ShowBubblesEnd plays a sound,
 * flags the screen as showing, hides the in-game layout, moves the shared BaseEndGame instance to
 * the centre and passes the statistic to RealShow. RealShow loads the current save, takes the
 * reward from the statistic's money, adds it to the saved stars, fills the labels, starts the
 * count-up that Update runs and then saves. Exit loads the arena scene found by name if there is
 * one; otherwise it ends the current arena and loads the restart menu, and both paths show the
 * loading panel.
 */
using Io.Ads;
using Io.Helpers.SaveSystem;
using Io.Sounds;
using Io.Localization;
using UnityEngine;
using UnityEngine.UI;
using Io.Location;
using Io.Assets.Scripts.Location.EndGameInfo;
using Io.UI;
using Io.UI.EndGame;
using Io.Location.Arenas;
using Io.Assets.Scripts.Helpers;
using Io.Helpers;

namespace Io.Assets.Scripts.UI.EndGame
{
    public class BubbleEndGame : Io.UI.EndGame.BaseEndGame
    {
        public Text starsCount1;     
        public Text bubbleCount;     

        public BubbleEndGame() : base()
        {
        }       

        /// <summary>
        /// Hides the base method of the same name. The cast below needs the shared instance to be a
        /// BubbleEndGame; any other subclass throws InvalidCastException.
        /// </summary>
        public static new void ShowBubblesEnd(BaseEndGameStatistic statistic)
        {
            SoundManager.Play(SoundType.OnOpenDayly);
            IsNowShowing = true;
            UILayout.SetLayoutActive(UILayout.Layout.InGame, false);
            BaseEndGame self = BaseEndGame.Instance;
            RectTransform trans = self.GetComponent<RectTransform>();
            trans.anchoredPosition = Vector2.zero;

            ((BubbleEndGame)self).RealShow(statistic, true);
        }

        protected void RealShow(BaseEndGameStatistic statistic, bool isEndGame)
        {
            // The save is loaded before the reward is applied so that the star total is changed on
            // the current save, which is then written at the end.
            save = Saver.GetCurrenetSave();
            CalculateRevardForBattle(statistic, isEndGame);
            // The old total is kept before the addition so that Update can count up from it to the
            // new total.
            initialStars = save.Stars;
            save.Stars += additionalStars;
            //analitics
            AnaliticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", additionalStars, "Bonus", "Bonus");

            gameObject.SetActive(true);
            InitUi(statistic, isEndGame);
            // The start time and flag are reset here, so the count-up in Update begins only once
            // the screen is active and filled.
            startStarsTime = Time.realtimeSinceStartup;
            starsAnimEnd = false;
            Saver.SaveSave(false);
        }
       

        protected override void InitUi(BaseEndGameStatistic statistic, bool isEndGame)
        {
            starsCount1.text = ((BubbleEndGameStatistic)statistic).money.ToString();
            bubbleCount.text = statistic.ballon1.ToString();

            AnaliticsManager.LogFaceBookEvent("EndBonus");
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.Arena, "StartBonus", new System.Collections.Generic.KeyValuePair<string, object>("Stars", ((BubbleEndGameStatistic)statistic).money),
                                                                                        new System.Collections.Generic.KeyValuePair<string, object>("Ballons", statistic.ballon1));
        }

        protected override void Update()
        {
            if (!starsAnimEnd)
            {
                // Uses realtimeSinceStartup, which ignores timeScale, so the count still runs
                // while the game is paused. For example, with initialStars 100, additionalStars 30
                // and progress 0.5, the label shows FloorToInt(115) = "115".
                float progress = (Time.realtimeSinceStartup - startStarsTime) / addStarsAnimationTime;
                // Once the fraction reaches 1 the exact total is written.
                if (progress < 1f)
                {
                    starsCount.text = Mathf.FloorToInt(initialStars + additionalStars * progress).ToString();
                }
                else
                {
                    starsAnimEnd = true;
                    starsCount.text = (initialStars + additionalStars).ToString();
                }
            }
        }
      

        protected override void InitUiAfter()
        {
            
        }

        protected override void SaveLastState(BaseEndGameStatistic statistic, bool isEndGame)
        {
            
        }


        protected override void CalculateRevardForBattle(BaseEndGameStatistic statistic, bool isEndGame)
        {
            // The bubble reward is the money field of the statistic, so the cast needs a
            // BubbleEndGameStatistic.
            additionalStars = ((BubbleEndGameStatistic)statistic).money;
        }

        public void Exit()
        {
            // Find returns a nullable result, and the inner Value of a found entry gives the name
            // of the scene that is loaded.
            var scene = GameManager.Instance.Find(GameManager.LevelArguments.ArenaName);
            if (scene != null)
            {
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene.Value.Value.ToString());
                LoadingPanel.Instance.Show();
            }
            else
            {
                // With no arena scene, the current arena, if any, is ended before the restart menu
                // is loaded by its build index.
                if (ArenaHelper.currentArena != null)
                    ArenaHelper.currentArena.EndGame();

                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync((int)SceneData.SceneList.RestartMenu);
                LoadingPanel.Instance.Show();
            }
        }        
    }
}
