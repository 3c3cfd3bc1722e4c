using System.Linq;
using Io.Location;
using Io.Location.Arenas;
using Io.Player.Bot;
using Io.UI.EndGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Matches
{
    public class SurvivalTests : MatchTest
    {
        [Fact]
        public void DeadBotsStayDeadReservesEnterAndTheLastAliveWins()
        {
            LocationSettings settings = ArenasSettings.Current.deathArenas[0];
            Choose(settings);
            DeathMatchArena arena = null;
            Load("DeathArena", () =>
            {
                arena = ArenaScene<DeathMatchArena>();
                ModePanel<DeathEndGame>();
            });
            RunUntilMatchStarts();
            Assert.Equal(settings.playerCount, Players.Count());
            Assert.Equal(settings.playerCount * 2, arena.LeftBotCount);
            Text left = GameObject.Find("Left").GetComponent<Text>();
            RunUntilMortal();

            BotController first = Bots.First();
            Hit(first, Local);
            Assert.True(Host.RunUntil(() => first == null, 300));
            Assert.Equal(settings.playerCount, Players.Count());
            Assert.Equal((settings.playerCount * 2 - 1).ToString(), left.text);

            LocationSettings[] brains = ArenasSettings.Current.deathArenas;
            bool endSeen = false;
            arena.GameEndChange += () => endSeen = arena.IsGameEnd;
            int kills = 1;
            while (arena.IsGameRun)
            {
                BotController bot = Bots.FirstOrDefault(b => b.IsInit && !b.IsImmortal);
                if (bot != null)
                {
                    var before = Bots.Where(b => b != bot).ToDictionary(b => b, b => System.Array.IndexOf(brains, b.locationSettings));
                    Hit(bot, Local);
                    kills++;
                    if (kills == settings.playerCount * 2 - 5)
                    {
                        Assert.All(before, b => Assert.Same(brains[System.Math.Min(b.Value + 2, brains.Length - 1)], b.Key.locationSettings));
                    }
                }

                Host.Frame();
            }

            Assert.Equal(settings.playerCount * 2 - 1, kills);
            Assert.True(endSeen);
            Assert.False(Local.isDead);
            Assert.True(Host.RunUntil(() => BaseEndGame.IsNowShowing, 50));
            AssertNoErrors();
        }
    }
}
