/*
 * Shows the end screen for the king mode and works out its reward. The kill count is the sum of
 * all kill values, less one when the player killed the top player. With at least one kill, stars
 * equal the statistic's stars and trophies are revardTrophy plus a fifth of it per kill. With
 * none, stars are the same and half of revardTrophy is lost, limited against the saved king total.
 * SaveLastState stores the kills, the rewards and whether the player was or killed the top player,
 * which InitUiAfter reads back.
 */
using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.Localization;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Io.Location.Arenas;
using Io.Location.EndGameInfo;
using Io.Location;

namespace Io.UI
{
    public class KingEndGame : UI.EndGame.BaseEndGame
    {
        [SerializeField]
        private Text killedCounter;
        [SerializeField]
        private Text revardStars;
        [SerializeField]
        private Text revardTrophy;
        
        protected override void InitUi(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            Location.EndGameInfo.KingEndGameStatistic kingStatistic = (Location.EndGameInfo.KingEndGameStatistic)statistic;

            // Removes the kill of the top player from the shown count, using the same rule as
            // SaveLastState.
            killedCounter.text = (statistic.kills.Sum(k => k.Value) - (kingStatistic.killedTop ? 1 : 0)).ToString();

            revardStars.text = additionalStars.ToString();
            revardTrophy.text = additionalTrophy.ToString();
        }

        protected override void InitUiAfter()
        {
            killedCounter.text = save.endGameSave.kills.ToString();
            revardTrophy.text = save.endGameSave.earnedTrophyKing.ToString();
            revardStars.text = save.endGameSave.earnedStarsKing.ToString();
        }

        protected override void SaveLastState(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            Location.EndGameInfo.KingEndGameStatistic kingStatistic = (Location.EndGameInfo.KingEndGameStatistic)statistic;
            // Recorded as top if the player either held the top spot or killed the player holding
            // it.
            save.endGameSave.wasTop = kingStatistic.killedTop || kingStatistic.wasTop;
            save.endGameSave.kills = statistic.kills.Sum(k => k.Value) - (kingStatistic.killedTop ? 1 : 0);
            save.endGameSave.earnedTrophyKing = additionalTrophy;
            save.endGameSave.earnedStarsKing = additionalStars;
        }

        protected override void CalculateRevardForBattle(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            Location.EndGameInfo.KingEndGameStatistic kingStatistic = (Location.EndGameInfo.KingEndGameStatistic)statistic;
            base.CalculateRevardForBattle(statistic, isEndGame);
            int kills = statistic.kills.Sum(s => s.Value);
            // The check is made before the top kill is removed, so a single kill of the top player
            // still earns the base revardTrophy with no kill bonus.
            if (kills >= 1)
            {
                if (kingStatistic.killedTop) kills--;
                additionalStars = statistic.stars;
                // For example, with revardTrophy 10 and 4 kills including the top player, the
                // count becomes 3 and the result is 10 + 3 * 10 / 5 = 16.
                additionalTrophy = ArenaHelper.Settings.revardTrophy + kills * ArenaHelper.Settings.revardTrophy / 5;
            }
            else
            {
                additionalStars = statistic.stars;
                // No kills costs half of revardTrophy, clamped against the saved King total.
                additionalTrophy = -ArenaHelper.Settings.revardTrophy / 2;
                if (save.kingTrophy.Trophy + additionalTrophy < 0)
                {
                    additionalTrophy = -save.kingTrophy.Trophy;
                }
            }
            
        }
    }
}
