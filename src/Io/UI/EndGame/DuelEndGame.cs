/*
 * Shows the duel end screen and settles duel tokens in place of stars and trophies.
 * CalculateRevardForBattle sets stars and trophies to zero, adds the kill difference to the saved
 * duel tokens and adds to the kill and death totals. InitUi shows both scores, the token change
 * and the new token balance, and switches to the loser board when own kills are below scoreToWin.
 * Nothing is saved for a later rebuild.
 */
using Io.Helpers.SaveSystem;
using Io.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Io.UI.EndGame
{
    public class DuelEndGame : UI.EndGame.BaseEndGame
    {
        [SerializeField]
        private Sprite loserSprite;
        [SerializeField]
        private Image board;
        [SerializeField]
        private GameObject blow;
        [SerializeField]
        private Text totalRating;
        [SerializeField]
        private Text newRating;
        [SerializeField]
        private Text earnedTokens;
        [SerializeField]
        private Text selfScore;
        [SerializeField]
        private Text enemieScore;
        [SerializeField]
        private Text tokensText;


        private int additionalTokens;

        protected override void InitUi(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            Location.EndGameInfo.DuelEndGameStatistic detailedStatistic = (Location.EndGameInfo.DuelEndGameStatistic)statistic;

            // Below scoreToWin the board sprite is replaced and the blow effect hidden. At or
            // above it the scene's own setup is left as it is.
            if (detailedStatistic.selfKills < Location.ArenasSettings.Current.duelSettings.scoreToWin)
            {
                board.sprite = loserSprite;
                blow.SetActive(false);
            }

            selfScore.text = detailedStatistic.selfKills.ToString();
            enemieScore.text = detailedStatistic.botKills.ToString();
            earnedTokens.text = additionalTokens.ToString();
            // Shows the balance after the change, so this holds only if CalculateRevardForBattle
            // has already run.
            tokensText.text = save.duelChipps.ToString();
        }

        protected override void InitUiAfter()
        {

        }

        protected override void SaveLastState(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {

        }

        protected override void CalculateRevardForBattle(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            Location.EndGameInfo.DuelEndGameStatistic detailedStatistic = (Location.EndGameInfo.DuelEndGameStatistic)statistic;

            additionalStars = 0;
            additionalTrophy = 0;

            // The change is the own kills minus the bot's kills, added as is: 5 to 3 gives +2, and
            // 2 to 5 takes 3 tokens from the balance.
            additionalTokens = detailedStatistic.selfKills - detailedStatistic.botKills;
            save.duelChipps += additionalTokens;
            save.duelKills += detailedStatistic.selfKills;
            save.duelDeaths += detailedStatistic.botKills;

        }
    }
}
