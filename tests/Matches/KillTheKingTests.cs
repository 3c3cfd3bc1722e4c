using System.Linq;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Location;
using Io.Location.Arenas;
using Io.Network;
using Io.Player;
using Io.Player.Bot;
using Io.UI.EndGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Matches
{
    public class KillTheKingTests : MatchTest
    {
        [Fact]
        public void OnlyFightsWithTheKingCountAndTheKillerIsCrowned()
        {
            Choose(ArenasSettings.Current.killTheKing[0]);
            Load("KillTheKingArena", () =>
            {
                ArenaScene<KillTheKingArena>(spawnerKind: () => ArenaSpawner<SpawnerKing>());
                ModePanel<Io.UI.KingEndGame>();
            });
            RunUntilMatchStarts();
            Assert.True(Host.RunUntil(() => Bots.All(b => b.IsInit), 800));
            RunUntilMortal();
            BasePlayer king = BasePlayer.topPlayer;
            Assert.IsType<BotController>(king);
            Assert.Same(ArenasSettings.KingSuperBot, ((BotController)king).locationSettings);
            Assert.Equal(20, king.Score);

            BotController[] commoners = Bots.Where(b => b != king).Take(2).ToArray();
            Hit(commoners[0], commoners[1]);
            Assert.False(commoners[0].isDead);

            Hit(king, Local);
            Assert.True(king.isDead);
            Assert.Same(Local, BasePlayer.topPlayer);
            Assert.Equal(20, Local.Score);
            Assert.Equal(ArenasSettings.Current.killTheKing[0].revardStars, Local.Stars);
            Assert.True(Local.IsAnimated);
            Assert.True(Host.RunUntil(() => !Local.IsAnimated, 200));
            Assert.NotNull(((BotController)king).locationSettings);
            Assert.NotSame(ArenasSettings.KingSuperBot, ((BotController)king).locationSettings);

            // The crowned player falls to a commoner, who takes the crown; the end screen counts the reign.
            RunUntilMortal();
            Hit(Local, commoners[1]);
            Assert.True(Local.isDead);
            Assert.Same(commoners[1], BasePlayer.topPlayer);
            Assert.True(Host.RunUntil(() => BaseEndGame.IsNowShowing, 50));
            Host.RunFor(1.5f);
            Save save = Saver.GetCurrenetSave();
            Assert.True(save.endGameSave.wasTop);
            Assert.Equal(20, save.kingTrophy.Trophy);
            Assert.Equal("20", GameObject.Find("Trophy").GetComponent<Text>().text);
            AssertNoErrors();
        }
    }
}
