using System.Linq;
using Io.Location;
using Io.Location.Arenas;
using Io.Player;
using Io.Player.Bot;
using Io.Player.Properies;
using UnityEngine;
using Xunit;

namespace Game.Tests.Matches
{
    public class FreeForAllTests : MatchTest
    {
        [Fact]
        public void ClassicKilledBotRespawnsAndTheKillCountsForThePlayer()
        {
            Load("SimpleArena", () => ArenaScene<SimpleArena>());
            RunUntilMatchStarts();
            Assert.Equal(12 + 1, Players.Count());
            AssertCharactersFromDatabase();
            RunUntilMortal();

            BotController bot = Bots.First();
            Hit(bot, Local);

            Assert.True(bot.isDead);
            Assert.Equal(1, Local.Score);
            Assert.True(Host.RunUntil(() => !bot.isDead, 600));
            Assert.True(bot.IsInit);
            AssertNoErrors();
        }

        [Fact]
        public void ProBotsCarryOneSwordAndTheProTuning()
        {
            var proPlayer = ScriptableObject.CreateInstance<PlayerProperties>();
            var proBots = ScriptableObject.CreateInstance<PlayerProperties>();
            Choose(ArenasSettings.Current.simpleArenas1[0]);
            Load("SimpleArena1", () => ArenaScene<SimpleArena1>(arena =>
            {
                Set(arena, "playerProp", proPlayer);
                Set(arena, "botProperties", proBots);
            }));
            RunUntilMatchStarts();

            Assert.Equal(Mode.Classic1, ArenaHelper.currentMode);
            Assert.Equal(ArenasSettings.Current.simpleArenas1[0].playerCount, Bots.Count());
            Assert.All(Bots, bot => Assert.Single(CharacterDatabase.Database.idToChar[bot.PlayerInfo.characterId].weapons));
            Assert.All(Bots, bot => Assert.Same(proBots, Get<PlayerProperties>(bot, "playerProperties")));
            Assert.Same(proPlayer, Get<PlayerProperties>(Local, "playerProperties"));
            AssertNoErrors();
        }

        [Fact]
        public void SmashBorderShrinksToItsMinimumOverTheRound()
        {
            SmashArena smash = null;
            Choose(ArenasSettings.Current.smashArena[0]);
            Load("SmashArena", () => smash = ArenaScene<SmashArena>(arena =>
            {
                Set(arena, "decriseSize", true);
                Set(arena, "minSize", 40f);
                Set(arena, "timeToMimimize", 20f);
            }));
            RunUntilMatchStarts();
            Assert.Equal(Mode.Smash, ArenaHelper.currentMode);
            Assert.Equal(50f, smash.CurrentArenaSize.x, 1);

            Host.RunFor(10);
            Assert.Equal(35f, smash.CurrentArenaSize.x, 0);
            Host.RunFor(11);
            Assert.Equal(20f, smash.CurrentArenaSize.x, 3);
            Assert.Equal(0.4f, smash.CurrentArenaSizePercent.x, 3);
            AssertNoErrors();
        }
    }
}
