/*
 * Updates the team score panel after each score change and starts the arena's minimaze when any
 * team's respawn-point count reaches 10. InitTeams must run before the first ScoreChanged call,
 * because the override reads teamRespawn.teamToRespawnPoints on every call.
 */
using UnityEngine;
using Io.Location.Arenas;
using Io.Location.Respawns;
using Io.UI.Scores;

namespace Io.Location.Scores
{
    public sealed class TeamScoreManager : BaseScoreManager
    {
        private bool isGameEnd;
        private TeamRespawn teamRespawn;

        protected override string PrefabName
        {
            get { return "UIPrefabs/Scores/TeamScoreUI"; }
        }

        public void InitTeams(TeamRespawn respawn)
        {
            teamRespawn = respawn;
        }

        /// <summary>
        /// The base class records the score first, then the panel is redrawn from the team totals.
        /// The check is for exactly 10, so a total that jumps from 9 to 11 never starts it. Each
        /// team at 10 triggers its own StartMinimaze call, unless isGameEnd is set.
        /// </summary>
        public override void ScoreChanged(BasePlayerInfo player, int score)
        {
            base.ScoreChanged(player, score);
            ((TeamScorePanel)(object)scorePanel).UpdateTeamStats(teamRespawn.teamToRespawnPoints);
            foreach (var item in teamRespawn.teamToRespawnPoints)
            {
                if (isGameEnd)
                {
                    return;
                }
                if (item.Value == 10)
                {
                    ArenaHelper.currentArena.StartMinimaze();
                }
            }
        }
    }
}
