using System.Linq;
using Io.Location;
using Io.Location.Arenas;
using Io.Player;
using Io.Player.Bot;
using UnityEngine;
using Xunit;

namespace Game.Tests.Matches
{
    public class BotRosterTests : MatchTest
    {
        [Fact]
        public void BotsComeFromTheArenaBandsAndTurnFasterAsThePlayerGrows()
        {
            LocationSettings settings = ArenasSettings.Current.simpleArenas[0];
            Load("SimpleArena", () => ArenaScene<SimpleArena>());
            RunUntilMatchStarts();

            int[] levels = Bots.Select(b => CharacterDatabase.Database.idToChar[b.PlayerInfo.characterId].level).ToArray();
            Assert.Equal(6, levels.Count(l => l <= 1));
            Assert.Equal(4, levels.Count(l => l >= 2 && l <= 3));
            Assert.Equal(2, levels.Count(l => l >= 4 && l <= 5));
            LocationSettings[] brains = ArenasSettings.Current.simpleArenas;
            Assert.All(Bots, b => Assert.Contains(b.locationSettings, new[] { brains[0], brains[1], brains[brains.Length - 1] }));
            Assert.InRange(Bots.Count(b => b.locationSettings == brains[brains.Length - 1]), 1, 3);

            RunUntilMortal();
            Hit(Bots.First(), Local);
            Assert.Equal(settings.initialRotation + settings.rotationPerLevel, botProperties.rotationSpeed, 4);
            Assert.Equal(botProperties.rotationSpeed / 4, botProperties.rotationSprintSpeed, 4);

            Local.Score = 50;
            Hit(Bots.First(b => !b.isDead), Local);
            Assert.Equal(0.55f, botProperties.rotationSpeed, 4);
            AssertNoErrors();
        }

        [Fact]
        public void BotWithinReachTurnsOnThePlayerAndLetsGoWhenHeIsFar()
        {
            Load("SimpleArena", () => ArenaScene<SimpleArena>());
            RunUntilMatchStarts();
            RunUntilMortal();
            LocationSettings sharp = SharpBrain(ArenasSettings.Current.simpleArenas[0]);
            foreach (BotController other in Bots)
            {
                other.transform.position += new Vector3(500, 500);
            }

            BotController bot = Bots.First();
            bot.SetBrain(sharp);
            bot.transform.position += (Vector3)(Local.Position + new Vector2(sharp.miniDistance / 2, 0) - bot.Position);
            Host.RunFor(1.2f);

            Assert.True(bot.IsAnyEnemy());
            Vector2 toPlayer = (Local.Position - bot.Position).normalized;
            Assert.Equal(toPlayer.x, Get<Vector2>(bot, "movement").x, 3);
            Assert.Equal(toPlayer.y, Get<Vector2>(bot, "movement").y, 3);

            bot.transform.position += new Vector3(sharp.firstDistance * 2, 0);
            Host.RunFor(0.3f);
            Assert.False(bot.IsAnyEnemy());
            AssertNoErrors();
        }
    }
}
