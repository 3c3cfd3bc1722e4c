/*
 * Shows the default end screen for score-based modes. The reward is revardStars times the
 * statistic's stars, plus trophies for each full block of minKillsToRevard kills, or a loss of a
 * quarter of revardTrophy below that. The trophy change is limited against the total that matches
 * the current mode: Smash, KillTheKing or the general one. InitUi shows scores and rewards, a
 * percentile line and a line about the killer taken from the saved enemy records. SaveLastState
 * stores the score and rewards, and InitUiAfter shows them but hides the percentile and killer
 * lines, which are not stored.
 */
using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.Localization;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Io.Location.Arenas;
using Io.Location;
using Unity.IL2CPP.CompilerServices;

namespace Io.UI
{
    /// <summary>
    /// These options make IL2CPP leave out null, array-bounds and divide-by-zero checks in the code
    /// it generates for this class.
    /// </summary>
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class EndGamePanel : UI.EndGame.BaseEndGame
    {
        [SerializeField]
        private Text newScoreText;
        [SerializeField]
        private Text bestScoreText;
        [SerializeField]
        private Text battleStarsCount;
        [SerializeField]
        private Text battleTrophyCount;
        [SerializeField]
        private Text betterThat;
        [SerializeField]
        private Text killerText;

        protected override void InitUi(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            bestScoreText.text = GetBestScore(save).ToString();
            newScoreText.text = statistic.score.ToString();

            battleStarsCount.text = additionalStars.ToString();
            battleTrophyCount.text = additionalTrophy.ToString();

            betterThat.font = LocalizationManager.GetFont();
            bool worst;
            // GetResult returns a fraction that is scaled and rounded to a whole percent: 0.734
            // becomes "73%". The line is shown only when its out flag worst is true.
            string percent = (ScoreManager.GetResult(ArenaHelper.currentMode, statistic.score, out worst) * 100).ToString("F0") + "%";
            if (worst)
            {
                betterThat.gameObject.SetActive(true);
                int fontSize;
                betterThat.text = LocalizationManager.GetString("BetterThan", out fontSize).Replace("%Percent%", percent);
                betterThat.fontSize = fontSize;
            }
            else
            {
                betterThat.gameObject.SetActive(false);
            }
            //killer
            Io.Helpers.SaveSystem.Data.Enemies.Enemie enemie = save.enemies.GetKiller(statistic.killer);
            if (enemie != null)
            {
                killerText.transform.parent.gameObject.SetActive(true);
                killerText.font = LocalizationManager.GetFont();
                int fontSize;
                // Fills the enemy's name and its two counts into the placeholders of the localized
                // text.
                killerText.text = LocalizationManager.GetString("KillerText", out fontSize).Replace("%byPlayer%", enemie.name).Replace("%D%", enemie.deathByPlayer.ToString()).Replace("%K%", enemie.killPlayer.ToString());
                killerText.fontSize = fontSize;
            }
            else
            {
                killerText.transform.parent.gameObject.SetActive(false);
            }
        }

        protected override void CalculateRevardForBattle(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            base.CalculateRevardForBattle(statistic,isEndGame);

            additionalStars = ArenaHelper.Settings.revardStars * statistic.stars;
            int kills = statistic.kills.Sum(p => p.Value);
            // The trophy gain is revardTrophy per full block of minKillsToRevard kills: with 8 and
            // 3 and 7 kills, the result is 8 * 2 = 16. With fewer kills than minKillsToRevard it
            // is minus a quarter, -2 in this example.
            additionalTrophy = Mathf.CeilToInt(kills < ArenaHelper.Settings.minKillsToRevard ? -(ArenaHelper.Settings.revardTrophy / 4) : (ArenaHelper.Settings.revardTrophy * Mathf.FloorToInt(kills * 1.0f / ArenaHelper.Settings.minKillsToRevard)));
            
            // Each mode keeps its own trophy total, and the loss is limited to that total so that
            // it does not drop below zero.
            if (ArenaHelper.currentMode == Mode.Smash)
            {
                if (save.smashTrophy.Trophy + additionalTrophy < 0)
                {
                    additionalTrophy = -save.smashTrophy.Trophy;
                }
            }
            else if (ArenaHelper.currentMode == Mode.KillTheKing)
            {
                if (save.kingTrophy.Trophy + additionalTrophy < 0)
                {
                    additionalTrophy = -save.kingTrophy.Trophy;
                }
            }
            else
            {
                if (save.Trophy + additionalTrophy < 0)
                {
                    additionalTrophy = -save.Trophy;
                }
            }           
            
        }

        protected override void InitUiAfter()
        {
            bestScoreText.text = GetBestScore(save).ToString();
            newScoreText.text = save.endGameSave.newScore.ToString();
            battleStarsCount.text = save.endGameSave.earnedStarsSimple.ToString();
            battleTrophyCount.text = save.endGameSave.earnedTrophySimple.ToString();
            // The percentile and killer data are not saved, so a rebuilt screen hides both lines.
            killerText.transform.parent.gameObject.SetActive(false);
            betterThat.gameObject.SetActive(false);
        }

        protected override void SaveLastState(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            save.endGameSave.newScore = statistic.score;
            save.endGameSave.earnedStarsSimple = additionalStars;
            save.endGameSave.earnedTrophySimple = additionalTrophy;
        }
    }
}
