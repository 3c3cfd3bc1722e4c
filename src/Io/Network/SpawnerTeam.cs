/*
 * Spawns each team at its own spawn circles and cycles through them with a separate round-robin
 * cursor per team. info.team indexes straight into both arrays, so it must be below the number of
 * configured teams.
 */
using UnityEngine;
using Io.Location;
using Io.Location.Arenas;
using Io.Player;

namespace Io.Network
{
    public sealed class SpawnerTeam : Spawner
    {
        [SerializeField]
        private TeamSpawners[] teamSpaners;
        private int[] teamsSpawnsIndex;

        /// <summary>
        /// The cursor array is sized after base.Awake, one zero-based slot per configured team.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            teamsSpawnsIndex = new int[teamSpaners.Length];
        }

        /// <summary>
        /// If the local player is on another team and under 10 units from the chosen circle's
        /// centre, that team's next circle is used instead, without rechecking distance. The cursor
        /// then advances either way. The distance check uses the centre; only the returned point is
        /// jittered within the radius.
        /// </summary>
        public override Vector2 GetRandomSpawnPoint(BasePlayerInfo info, bool random = false)
        {
            SpawnPoint point = teamSpaners[info.team].points[teamsSpawnsIndex[info.team]];
            if (BasePlayer.localPlayer != null && BasePlayer.localPlayer.PlayerInfo.team != info.team && Vector2.Distance(BasePlayer.localPlayer.Position, ArenaHelper.TransformPoint(point.center)) < 10)
            {
                teamsSpawnsIndex[info.team]++;
                if (teamsSpawnsIndex[info.team] >= teamSpaners[info.team].points.Length)
                {
                    teamsSpawnsIndex[info.team] = 0;
                }
                point = teamSpaners[info.team].points[teamsSpawnsIndex[info.team]];
            }
            teamsSpawnsIndex[info.team]++;
            if (teamsSpawnsIndex[info.team] >= teamSpaners[info.team].points.Length)
            {
                teamsSpawnsIndex[info.team] = 0;
            }
            return ArenaHelper.TransformPoint(point.center + Random.insideUnitCircle * point.radius);
        }

        [System.Serializable]
        private struct TeamSpawners
        {
            public SpawnPoint[] points;
        }
    }
}
