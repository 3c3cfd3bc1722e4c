using System.Collections.Generic;
using System.Linq;
using Io.Assets.Scripts.Helpers;
using Io.Location;
using Io.Location.Arenas;
using Io.Player;
using Io.Player.Bot;
using Io.UI.EndGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Matches
{
    public class TeamBattleTests : MatchTest
    {
        private TeamArena arena;
        private TeamEndGame endPanel;

        private void StartTeams<T>(string scene, LocationSettings settings) where T : TeamArena
        {
            Choose(settings);
            Load(scene, () =>
            {
                arena = ArenaScene<T>(a => Set(a, "noTickets", new GameObject("NoTickets")), TeamSpawner);
                endPanel = ModePanel<TeamEndGame>();
            });
            RunUntilMatchStarts();
            RunUntilMortal();
        }

        private static List<BotController> Team(bool own)
        {
            return Bots.Where(b => (b.PlayerInfo.team == Local.PlayerInfo.team) == own).ToList();
        }

        [Fact]
        public void TeammatesCannotKillEachOtherAndAnEnemyRespawnCostsATicket()
        {
            StartTeams<TeamArena>("TeamArena", ArenasSettings.Current.teamArenas[0]);
            Assert.Equal(new[] { 50, 50 }, arena.GetTeamsPoints().Values);
            Assert.Equal(arena.BotCount + "/" + arena.BotCount, loadingPanel.playerCount.text);
            AssertCharactersFromDatabase();
            Assert.All(Players, p => Assert.True(p.teamFlag.IsVisible));

            BotController friend = Team(true).First(b => b.IsInit && !b.IsImmortal);
            Hit(friend, Local);
            Assert.False(friend.isDead);

            BotController enemy = Team(false).First(b => b.IsInit && !b.IsImmortal);
            int enemyTeam = enemy.PlayerInfo.team;
            int tickets = arena.GetTeamsPoints()[enemyTeam];
            Hit(enemy, Local);
            Assert.True(enemy.isDead);
            Assert.Equal(1, Local.Score);
            Assert.True(Host.RunUntil(() => !enemy.isDead, 600));
            Assert.Equal(tickets - 1, arena.GetTeamsPoints()[enemyTeam]);
            Assert.Equal((tickets - 1).ToString(), GameObject.Find("Tickets" + enemyTeam).GetComponent<Text>().text);
            AssertNoErrors();
        }

        [Fact]
        public void ABotLeavesItsTeammateAloneAndTurnsOnTheOtherTeam()
        {
            StartTeams<TeamArena>("TeamArena", ArenasSettings.Current.teamArenas[0]);
            LocationSettings sharp = SharpBrain(ArenasSettings.Current.teamArenas[0]);
            foreach (BotController other in Bots)
            {
                other.transform.position += new Vector3(500, 500);
            }

            BotController friend = Team(true).First();
            friend.SetBrain(sharp);
            friend.transform.position += (Vector3)(Local.Position + new Vector2(sharp.miniDistance / 2, 0) - friend.Position);
            Host.RunFor(1.2f);
            Assert.False(friend.IsAnyEnemy());

            BotController enemy = Team(false).First(b => !b.isDead);
            enemy.transform.position += (Vector3)(friend.Position + new Vector2(0, sharp.miniDistance / 2) - enemy.Position);
            Host.RunFor(0.3f);
            Assert.True(friend.IsAnyEnemy());
            Vector2 toEnemy = (enemy.Position - friend.Position).normalized;
            Assert.Equal(toEnemy.y, Get<Vector2>(friend, "movement").y, 3);
        }

        [Fact]
        public void TeamWithoutTicketsAndMembersLosesTheMatch()
        {
            StartTeams<TeamArena>("TeamArena", ArenasSettings.Current.teamArenas[0]);
            int enemyTeam = Team(false).First().PlayerInfo.team;
            arena.GetTeamsPoints()[enemyTeam] = 0;

            while (Team(false).Any(b => !b.isDead))
            {
                BotController enemy = Team(false).FirstOrDefault(b => b.IsInit && !b.IsImmortal);
                if (enemy != null)
                {
                    Hit(enemy, Local);
                }

                Host.Frame();
            }

            Assert.False(arena.IsGameRun);
            Assert.True(arena.IsGameEnd);
            Assert.True(Host.RunUntil(() => BaseEndGame.IsNowShowing, 50));
            Assert.True(Local.IsInit);
            AssertNoErrors();
        }

        [Fact]
        public void PlayerWhoseTeamHasNoTicketsLeftWatchesFromTheCentre()
        {
            StartTeams<TeamArena>("TeamArena", ArenasSettings.Current.teamArenas[0]);
            arena.GetTeamsPoints()[Local.PlayerInfo.team] = 0;

            Hit(Local, Team(false).First(b => b.IsInit && !b.IsImmortal));
            Host.Frames(2);
            Assert.True(Local.isDead);
            Assert.Equal(new Vector3(0, 0, -PlayerCameraController.playerCameraController.height), Camera.main.transform.position);
            Assert.True(Get<GameObject>(endPanel, "noTicketText").activeSelf);
            Assert.True(arena.IsGameRun);
            Host.RunFor(5);
            Assert.True(Local == null);
            AssertNoErrors();
        }

        [Fact]
        public void ThreeAndFourTeamArenasShareTheTicketsOutWithTheStrongerEnemyRoll()
        {
            GameSettings.Loaded.strongerEnemy = 1;
            StartTeams<TeamArena3>("TeamArena3", ArenasSettings.Current.teamArenas3[0]);
            Assert.Equal(new[] { 33, 33, 33 }, arena.GetTeamsPoints().Values);
            Assert.Equal(3, Players.Select(p => p.PlayerInfo.team).Distinct().Count());
            Assert.Equal(Mode.Team3, ArenaHelper.currentMode);

            StartTeams<TeamArena4>("TeamArena4", ArenasSettings.Current.teamArenas4[0]);
            Assert.Equal(new[] { 25, 25, 25, 25 }, arena.GetTeamsPoints().Values);
            Assert.Equal(4, Players.Select(p => p.PlayerInfo.team).Distinct().Count());
            Assert.Equal(Mode.Team4, ArenaHelper.currentMode);
            AssertNoErrors();
        }
    }
}
