/*
 * Shows the end screen for offline play, which gives no rewards. CalculateRevardForBattle sets
 * stars and trophies to zero. InitUi shows the best score and the new one. SaveLastState stores
 * the new score and the zero rewards so that InitUiAfter can show the score again from the save.
 */
using Io.Helpers.SaveSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Io.UI.EndGame
{
    public class OfflineEndGame : BaseEndGame
    {
        [SerializeField]
        private Text newScoreText;
        [SerializeField]
        private Text bestScoreText;

        protected override void InitUi(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            bestScoreText.text = BaseEndGame.GetBestScore(save).ToString();
            newScoreText.text = statistic.score.ToString();
        }

        protected override void InitUiAfter()
        {
            bestScoreText.text = BaseEndGame.GetBestScore(save).ToString();
            newScoreText.text = save.endGameSave.newScore.ToString();
        }

        protected override void SaveLastState(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            save.endGameSave.newScore = statistic.score;
            save.endGameSave.earnedStarsSimple = additionalStars;
            save.endGameSave.earnedTrophySimple = additionalTrophy;
        }
        protected override void CalculateRevardForBattle(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            additionalStars = 0;
            additionalTrophy = 0;
        }
    }
}
