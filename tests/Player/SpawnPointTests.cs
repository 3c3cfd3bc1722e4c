using System.Linq;
using Io.Location;
using Io.Network;
using Io.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests.Player
{
    public class SpawnPointTests : PlayerTest
    {
        private static readonly Vector2[] Spawns = { new Vector2(-30, -30), new Vector2(30, -30), new Vector2(30, 30), new Vector2(-30, 30) };

        [Fact]
        public void SpawnsGoRoundAndPassOverTheOneBesideThePlayer()
        {
            StartMatch(0);
            Local.transform.position = new Vector3(30, -30);
            var info = new BasePlayerInfo();

            var picks = Enumerable.Range(0, 8).Select(i => Spawner.Current.GetRandomSpawnPoint(info)).ToArray();
            int[] used = picks.Select(p => Enumerable.Range(0, 4).First(s => Vector2.Distance(Spawns[s], p) <= 3)).ToArray();
            Assert.DoesNotContain(1, used);
            Assert.Equal(3, used.Distinct().Count());
        }

        [Fact]
        public void RoamingTargetsComeFromTheCellsAroundTheBot()
        {
            StartMatch(0);
            var corner = Enumerable.Range(0, 300).Select(i => Spawner.Current.GetRandomDirectionPoint(new Vector2(-40, -40))).ToArray();
            var middle = Enumerable.Range(0, 300).Select(i => Spawner.Current.GetRandomDirectionPoint(Vector2.zero)).ToArray();

            Assert.All(middle, p => Assert.True(Mathf.Abs(p.x) <= 30 && Mathf.Abs(p.y) <= 30));
            Assert.Equal(9, middle.Select(p => (System.Math.Round(p.x / 20), System.Math.Round(p.y / 20))).Distinct().Count());
            Assert.All(corner, p => Assert.True(p.x <= -10 && p.y <= -10));
            Assert.Contains(corner, p => p.x < -30 && p.y < -30);
        }

        [Fact]
        public void FarPointLiesBeyondTheViewAndAFullArenaSendsTheKingAlongTheViewEdge()
        {
            StartMatch(3);
            var camera = cameraController.GetComponent<Camera>();
            float left = camera.ViewportToWorldPoint(Vector3.zero).x - 5, right = camera.ViewportToWorldPoint(new Vector3(1, 0)).x + 5;
            var far = Enumerable.Range(0, 50).Select(i => Spawner.Current.GetFarDirectionPoint()).ToArray();
            Assert.All(far, p => Assert.True((p.x <= left || p.x >= right) && Mathf.Abs(p.x) <= 50 && Mathf.Abs(p.y) <= 50));

            var corners = new[] { new Vector2(-40, -40), new Vector2(-40, 40), new Vector2(40, -40), new Vector2(40, 40) };
            BasePlayer[] players = BasePlayer.allPlayers.ToArray();
            for (int i = 0; i < 4; i++)
            {
                players[i].transform.position = corners[i];
            }

            Vector2 escape = Spawner.Current.GetMaxEmptyPoint(new Vector3(0, 0), 11);
            Assert.Equal(11f, escape.magnitude, 3);
        }

        [Fact]
        public void KingSpawnsKeepToTheEdgesAndTeamsToTheirOwnBases()
        {
            StartMatch(0, () => ArenaSpawner<SpawnerKing>());
            var king = Enumerable.Range(0, 100).Select(i => Spawner.Current.GetRandomSpawnPoint(new BasePlayerInfo())).ToArray();
            Assert.All(king, p => Assert.True(Mathf.Max(Mathf.Abs(p.x), Mathf.Abs(p.y)) >= 45 && Mathf.Abs(p.x) <= 50 && Mathf.Abs(p.y) <= 50));

            var kingSpawner = (SpawnerKing)Spawner.Current;
            Object.DestroyImmediate(kingSpawner);
            SetStatic(typeof(Spawner), "<Current>k__BackingField", null);
            var teamSpawner = ArenaSpawner<SpawnerTeam>(spawner => Set(spawner, "teamSpaners", TeamBases()));
            // The player stands on the enemy's first base point, so enemies spawn on their second.
            Local.PlayerInfo.team = 0;
            Local.transform.position = new Vector3(40, 0);
            var enemy = new BasePlayerInfo { team = 1 };
            var mate = new BasePlayerInfo { team = 0 };

            Assert.All(Enumerable.Range(0, 3), i => Assert.True(Vector2.Distance(teamSpawner.GetRandomSpawnPoint(enemy), new Vector2(40, 20)) <= 1));
            Assert.True(Vector2.Distance(teamSpawner.GetRandomSpawnPoint(mate), new Vector2(-40, 0)) <= 1);
            Assert.True(Vector2.Distance(teamSpawner.GetRandomSpawnPoint(mate), new Vector2(-40, 20)) <= 1);
        }

        /// <summary>Team 0 spawns on the left edge, team 1 on the right, two points each.</summary>
        private static System.Array TeamBases()
        {
            var type = typeof(SpawnerTeam).GetNestedType("TeamSpawners", System.Reflection.BindingFlags.NonPublic);
            var bases = System.Array.CreateInstance(type, 2);
            for (int team = 0; team < 2; team++)
            {
                object spawns = System.Activator.CreateInstance(type);
                float x = team == 0 ? -40 : 40;
                type.GetField("points").SetValue(spawns, new[]
                {
                    new Spawner.SpawnPoint { center = new Vector2(x, 0), radius = 1 },
                    new Spawner.SpawnPoint { center = new Vector2(x, 20), radius = 1 }
                });
                bases.SetValue(spawns, team);
            }

            return bases;
        }
    }
}
