/*
 * Shows the survival-mode end screen and works out its reward from the finishing place.
 * CalculateRevardForBattle runs the base calculation and then overwrites stars and trophies: a
 * player who finishes with playersLeft under 5 and at least minKillsToRevard kills gets a share
 * that shrinks with place; anyone else gets no stars and loses trophies. In both cases the trophy
 * change is limited so that the saved total does not drop below zero. InitUi builds the place text
 * from the live statistic and reads the computed rewards, so the reward must be computed first.
 * SaveLastState stores the place and rewards in endGameSave so that InitUiAfter can rebuild the
 * same screen later from the save.
 */
using Io.Ads;
using Io.Helpers.SaveSystem;
using Io.Location.Arenas;
using Io.Localization;
using Io.Sounds;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Io.UI.EndGame
{
    public class DeathEndGame : UI.EndGame.BaseEndGame
    {
        [SerializeField]
        private GameObject starsImage;
        [SerializeField]
        private Text starsText;
        [SerializeField]
        private GameObject trophyImage;
        [SerializeField]
        private Text trophyText;
        [SerializeField]
        private Text mainText;

        protected override void InitUi(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            Location.EndGameInfo.DeathEndGameInfo deathInfo = (Location.EndGameInfo.DeathEndGameInfo)statistic;
            int fontSize = 0;
            mainText.font = LocalizationManager.GetFont();
            // A player still alive gets the "all" text. From 10 survivors on, the text shows
            // playersLeft minus one: for example, 12 shows "11".
            if (deathInfo.isSelfAlive)
            {
                mainText.text = LocalizationManager.GetString("DeathMatchResultAll", out fontSize);
            }
            else
            if (deathInfo.playersLeft >= 10)
            {
                mainText.text = LocalizationManager.GetString("PlayersLeft", out fontSize).Replace("%c%", (deathInfo.playersLeft-1).ToString());
            }
            else
            {
                // Below 10, the place gets an English ordinal suffix unless the loaded language is
                // Russian; for example, 3 becomes "3rd" and 4 becomes "4th".
                string position = deathInfo.playersLeft.ToString();
                if (deathInfo.playersLeft == 1 && LocalizationManager.loadedLang != SystemLanguage.Russian) position += "nd";
                if (deathInfo.playersLeft == 2 && LocalizationManager.loadedLang != SystemLanguage.Russian) position += "nd";
                if (deathInfo.playersLeft == 3 && LocalizationManager.loadedLang != SystemLanguage.Russian) position += "rd";
                if (deathInfo.playersLeft >= 4 && LocalizationManager.loadedLang != SystemLanguage.Russian) position += "th";

                mainText.text = LocalizationManager.GetString("DeathMatchResult", out fontSize).Replace("%c%", position);
            }
            // The font size comes from the out value of the last GetString call, so each branch
            // above must set it.
            mainText.fontSize = fontSize;
            // From fifth place on there is no reward, so both icons are hidden. Otherwise the
            // trophy icon is shown only when revardTrophy is positive.
            if (deathInfo.playersLeft >= 5)
            {
                starsImage.SetActive(false);
                trophyImage.SetActive(false);
            }
            else
            {
                starsImage.SetActive(true);
                if (ArenaHelper.Settings.revardTrophy > 0)
                {
                    trophyImage.SetActive(true);
                }
                starsText.text = additionalStars.ToString();
                trophyText.text = additionalTrophy.ToString();
            }
        }

        protected override void CalculateRevardForBattle(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            base.CalculateRevardForBattle(statistic, isEndGame);

            //analitics
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.Arena, "PlayOnArenaSurvival", "Arena", Saver.GetCurrenetSave().currentArena, true);
            AnaliticsManager.LogFaceBookEvent("Player on Survival");

            // Adds up the values of all kill entries for the total kill count.
            int kills = statistic.kills.Sum(p => p.Value);

            Location.EndGameInfo.DeathEndGameInfo deathInfo = (Location.EndGameInfo.DeathEndGameInfo)statistic;
            if (deathInfo.playersLeft < 5 && kills >= ArenaHelper.Settings.minKillsToRevard)
            {
                // A survivor gets the full revardStars. Otherwise a fifth of revardStars is taken
                // off per survivor: with revardStars 50 and playersLeft 2, the result is 50 - 2 *
                // 10 = 30.
                additionalStars = ArenaHelper.Settings.revardStars - (deathInfo.isSelfAlive ? 0 : 1) * deathInfo.playersLeft * (ArenaHelper.Settings.revardStars / 5);
                if (ArenaHelper.Settings.revardTrophy > 0)
                {
                    // Uses the same scaling as the stars: with revardTrophy 20 and playersLeft 3,
                    // not alive, the result is 20 - 3 * 4 = 8.
                    additionalTrophy = Mathf.CeilToInt(ArenaHelper.Settings.revardTrophy - (deathInfo.isSelfAlive ? 0 : 1) * deathInfo.playersLeft * (ArenaHelper.Settings.revardTrophy / 5));
                }
                else
                {
                    // With no trophy reward configured, the trophy icon and its text are hidden,
                    // and additionalTrophy keeps whatever the base calculation set.
                    trophyImage.SetActive(false);
                    trophyText.gameObject.SetActive(false);
                }
            }
            else
            {
                additionalStars = 0;
                if (ArenaHelper.Settings.revardTrophy > 0)
                {
                    // A failed round costs a tenth of revardTrophy: with 30, the change is -3.
                    additionalTrophy = Mathf.CeilToInt(-ArenaHelper.Settings.revardTrophy / 10);
                }
                else
                {
                    trophyImage.SetActive(false);
                    trophyText.gameObject.SetActive(false);
                }
            }
            // Limits the loss to the saved total: with save.Trophy 2 and a change of -3, the
            // change becomes -2.
            if (save.Trophy + additionalTrophy < 0)
            {
                additionalTrophy = -save.Trophy;
            }

            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.EndGame, "OnSurvivalDeath", new System.Collections.Generic.KeyValuePair<string, object>("Kills", kills), new System.Collections.Generic.KeyValuePair<string, object>("PlayersLeft", deathInfo.playersLeft - 1));
        }

        protected override void InitUiAfter()
        {
            mainText.font = LocalizationManager.GetFont();
            int fontSize;
            // Rebuilds the text from the saved place when the screen is reopened. Place 1 means
            // the player survived, and from 10 on the survivor count is shown.
            mainText.text = save.endGameSave.place == 1 ? LocalizationManager.GetString("DeathMatchResultAll", out fontSize):
                save.endGameSave.place >= 10 ? LocalizationManager.GetString("PlayersLeft", out fontSize).Replace("%c%", (save.endGameSave.place - 1).ToString()) : LocalizationManager.GetString("DeathMatchResult", out fontSize).Replace("%c%", save.endGameSave.place + (LocalizationManager.loadedLang == SystemLanguage.Russian ? "" : save.endGameSave.place == 2 ? "nd" : save.endGameSave.place == 3 ? "rd" : "th"));
            mainText.fontSize = fontSize;

            // Uses the same cutoff of fifth place as InitUi, here read from the saved place.
            if (save.endGameSave.place >= 5)
            {
                starsImage.SetActive(false);
                trophyImage.SetActive(false);
            }
            else
            {
                starsImage.SetActive(true);
                if (ArenaHelper.Settings.revardTrophy > 0)
                {
                    trophyImage.SetActive(true);
                }
                // The saved rewards are shown with a ": " prefix, which InitUi does not add.
                starsText.text = ": " + save.endGameSave.earnedStarsDeath;
                trophyText.text = ": " + save.endGameSave.earnedTrophyDeath;
            }
        }

        protected override void SaveLastState(Location.BaseEndGameStatistic statistic, bool isEndGame)
        {
            Location.EndGameInfo.DeathEndGameInfo deathInfo = (Location.EndGameInfo.DeathEndGameInfo)statistic;
            // The stored place is playersLeft, which is the value InitUiAfter compares against 1,
            // 5 and 10.
            save.endGameSave.place = deathInfo.playersLeft;
            save.endGameSave.earnedStarsDeath = additionalStars;
            save.endGameSave.earnedTrophyDeath = additionalTrophy;
        }
    }
}
