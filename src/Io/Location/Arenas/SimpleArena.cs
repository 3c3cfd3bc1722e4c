/*
 * Classic arena that keeps the base respawn, scoring and AI behaviour and reports the "Classic"
 * screen. It picks random enemies from every living player regardless of team. SimpleArena1 and
 * SmashArena build on it.
 */
namespace Io.Location.Arenas
{
    using System;
    using System.Linq;
    using AI;
    using Player;
    using Respawns;
    using Scores;
    using UI;
    using UnityEngine;

    public class SimpleArena : AbstractArena<BaseRespawnManager, BaseScoreManager, BaseAiSettingsController>
    {
        private int killedWithAnyKill;

        /// <summary>Выбор случайного врага в арене.</summary>
        /// <param name="team">Команда игрока.</param>
        /// <returns>BasePlayer.</returns>
        public override BasePlayerInfo GetRandomEnemie(int team)
        {
            if (BasePlayer.allPlayers.Count <= 0)
            {
                return null;
            }

            // Uniform pick; null when no one is alive.
            return BasePlayer.allPlayers[UnityEngine.Random.Range(0, BasePlayer.allPlayers.Count)].PlayerInfo;
        }

        protected override void SetScene()
        {
            Ads.AnaliticsManager.SetScreen("Gameplay", "Classic");
        }
    }
}
