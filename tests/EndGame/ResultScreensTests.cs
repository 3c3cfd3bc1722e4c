using System;
using System.IO;
using Io.Assets.Scripts.Helpers;
using Io.Location;
using Io.Location.Arenas;
using Io.Location.EndGameInfo;
using Io.Location.Respawns;
using Io.Player;
using Io.UI;
using Io.UI.EndGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EndGame
{
    public class ResultScreensTests : EndGameTest
    {
        [Fact]
        public void ClassicPaysStarsAndTrophiesPerWholeBlockOfKills()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[2]);

            ShowEnd(Life(9, 30, 40, "Bob", ("Ann", 4), ("Cid", 3)), () => { });

            Assert.Equal("60", TextOf(Panel, "battleStarsCount"));
            Assert.Equal("28", TextOf(Panel, "battleTrophyCount"));
            Assert.Equal("9", TextOf(Panel, "bestScoreText"));
            Assert.Equal(160, save.Stars);
            Assert.Equal(28, save.Trophy);
            Assert.Equal(60, save.endGameSave.earnedStarsSimple);
        }

        [Fact]
        public void FewKillsLoseAQuarterButNeverBelowZeroAndCoinsAreCappedThenMultiplied()
        {
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            save.Trophy = 1;
            save.starsModificator = 2;

            ShowEnd(Life(2, 500, 40, "Bob", ("Ann", 2)), () => { });

            Assert.Equal("-1", TextOf(Panel, "battleTrophyCount"));
            Assert.Equal(0, save.Trophy);
            Assert.Equal(100 + 400, save.Stars);
        }

        [Fact]
        public void SmashTrophiesGoToTheSmashCount()
        {
            OpenArena<SmashArena>("SmashArena", ArenasSettings.Current.smashArena[0]);
            save.smashTrophy.Trophy = 40;

            ShowEnd(Life(3, 5, 40, "Bob", ("Ann", 1)), () => { });

            Assert.Equal(38, save.smashTrophy.Trophy);
            Assert.Equal(0, save.Trophy);
            Assert.Equal("38", TextOf(Panel, "trophyCount"));
        }

        [Fact]
        public void BetterThanLineComesFromTheScoreTable()
        {
            File.WriteAllText(DataPath("SavedResults151.json"), "{\"classicScoresArray\":[{\"level\":3,\"scores\":5},{\"level\":10,\"scores\":5}]}");
            OpenArena<SimpleArena>("SimpleArena", ArenasSettings.Current.simpleArenas[0]);
            save.lastLoadResultTime = DateTime.UtcNow.Ticks;
            ScoreManager.GetScores();

            ShowEnd(Life(7, 5, 40, null), () => { });

            Assert.Equal("You did better than 50% of players", TextOf(Panel, "betterThat"));
            Assert.False(Get<Text>(Panel, "killerText").transform.parent.gameObject.activeSelf);
        }

        [Fact]
        public void KingCountsKillsBesidesTheKingKill()
        {
            OpenArena<KillTheKingArena>("KillTheKingArena", ArenasSettings.Current.killTheKing[0], ui => ScenePanel<KingEndGame>(ui, EndOfLifePanelTests.KingParts));

            ShowEnd(KingEndGameStatistic.CreateFromBase(Life(25, 14, 40, "Bob", ("Ann", 2), ("King", 1)), true, false), () => { });

            Assert.Equal("2", TextOf(Panel, "killedCounter"));
            Assert.Equal("28", TextOf(Panel, "revardTrophy"));
            Assert.Equal("14", TextOf(Panel, "revardStars"));
            Assert.Equal(28, save.kingTrophy.Trophy);
            Assert.True(save.endGameSave.wasTop);

            ShowEnd(KingEndGameStatistic.CreateFromBase(Life(0, 0, 40, "Bob"), false, false), () => { });
            Assert.Equal(18, save.kingTrophy.Trophy);

            // A respawn without kills shows the loss clamped against the King total, as the real end applies it.
            save.kingTrophy.Trophy = 3;
            ShowEnd(KingEndGameStatistic.CreateFromBase(Life(0, 0, 40, "Bob"), false, false), () => { }, false);
            Assert.Equal("-3", TextOf(Panel, "revardTrophy"));
        }

        [Fact]
        public void SurvivalPaysByPlace()
        {
            OpenArena<DeathMatchArena>("DeathArena", ArenasSettings.Current.deathArenas[0], ui => ScenePanel<DeathEndGame>(ui, DeathParts));

            ShowEnd(Place(3, false, 1), () => { });
            Assert.Equal("You took 3rd place", TextOf(Panel, "mainText"));
            Assert.Equal("40", TextOf(Panel, "starsText"));
            Assert.Equal("10", TextOf(Panel, "trophyText"));

            ShowEnd(Place(1, true, 0), () => { });
            Assert.Equal("You survived! You are the last one standing", TextOf(Panel, "mainText"));
            Assert.Equal("0", TextOf(Panel, "starsText"));

            ShowEnd(Place(12, false, 4), () => { });
            Assert.Equal("11 players left", TextOf(Panel, "mainText"));
            Assert.False(ActiveOf(Panel, "starsImage"));
            Assert.Equal(140, save.Stars);
            Assert.Equal(6, save.Trophy);

            Waited(0, 60);
            Assert.False(BaseEndGame.IsCanStart(() => { }, 0));
            Assert.Equal("11 players left", TextOf(Panel, "mainText"));
        }

        [Fact]
        public void TeamWinPaysAndMidMatchDeathShowsOnlyTheTickets()
        {
            TeamRespawn respawn = OpenTeamArena();
            var info = new BasePlayerInfo { team = 0 };
            bool respawned = false;

            respawn.RespawnPlayer((ok, _) => respawned = ok, info, Life(1, 3, 20, "Bob", ("Ann", 1)), false);
            Host.RunFor(1.1f);
            Assert.Equal("", TextOf(Panel, "stars"));
            Assert.Equal("50", Get<Text[]>(Panel, "teamsTickets")[1].text);
            Panel.OnPlayButton();
            Assert.True(respawned);
            Assert.Equal(49, respawn.teamToRespawnPoints[0]);

            respawn.PlayerEndGame(Life(2, 5, 20, "Bob", ("Cid", 2)), true);
            Host.RunFor(1.1f);
            Assert.Equal("50", TextOf(Panel, "stars"));
            Assert.Equal("20", TextOf(Panel, "trophy"));
            Assert.True(ActiveOf(Panel, "winObj"));
            Assert.Equal(150, save.Stars);
            Assert.Equal(new[] { 49, 50 }, save.endGameSave.teamPoints);
        }

        [Fact]
        public void DuelChipsFollowOwnKillsMinusTheBotsKills()
        {
            OpenArena<DuelArena>("DuelArena", ArenasSettings.Current.simpleArenas[0], ui => ScenePanel<DuelEndGame>(ui, panel =>
            {
                foreach (string field in new[] { "totalRating", "newRating", "earnedTokens", "selfScore", "enemieScore", "tokensText" })
                {
                    Set(panel, field, Ui<Text>(field, panel.transform));
                }

                Set(panel, "board", Ui<Image>("Board", panel.transform));
                Set(panel, "blow", Node("Blow", panel.transform));
                Set(panel, "loserSprite", Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero, 100));
            }));
            int chips = save.duelChipps;

            ShowEnd(DuelEndGameStatistic.CreateFromBase(Life(5, 0, 30, "Duelist"), 5, 3), () => { }, false);
            Assert.Equal(chips + 2, save.duelChipps);
            Assert.Equal((chips + 2).ToString(), TextOf(Panel, "tokensText"));
            Assert.True(ActiveOf(Panel, "blow"));

            ShowEnd(DuelEndGameStatistic.CreateFromBase(Life(3, 0, 30, "Duelist"), 3, 5), () => { }, false);
            Assert.Equal(chips, save.duelChipps);
            Assert.Equal("-2", TextOf(Panel, "earnedTokens"));
            Assert.Same(Get<Sprite>(Panel, "loserSprite"), Get<Image>(Panel, "board").sprite);
        }

        [Fact]
        public void OfflineShowsTheScoreOnly()
        {
            OpenArena<OfflineArena>("OfflineArena", ArenasSettings.Current.offlineArenas[0], ui => ScenePanel<OfflineEndGame>(ui, panel =>
            {
                Set(panel, "newScoreText", Ui<Text>("Score", panel.transform));
                Set(panel, "bestScoreText", Ui<Text>("Best", panel.transform));
            }));

            ShowEnd(Life(12, 30, 200, "Bot", ("Bot", 12)), () => { });

            Assert.Equal("12", TextOf(Panel, "bestScoreText"));
            Assert.Equal("", TextOf(Panel, "trophyCount"));
            Assert.Equal(100, save.Stars);
            Assert.Equal(12, save.offlineBestScore);
            Assert.Empty(save.enemies.allEnemies);
        }

        private static DeathEndGameInfo Place(int playersLeft, bool alive, int kills)
        {
            DeathEndGameInfo info = DeathEndGameInfo.CreateFromBase(Life(kills, 0, 30, alive ? null : "Bob", ("Ann", kills)));
            info.playersLeft = playersLeft;
            info.isSelfAlive = alive;
            return info;
        }

        private static void DeathParts(DeathEndGame panel)
        {
            Set(panel, "starsImage", Node("StarsImage", panel.transform));
            Set(panel, "starsText", Ui<Text>("StarsText", panel.transform));
            Set(panel, "trophyImage", Node("TrophyImage", panel.transform));
            Set(panel, "trophyText", Ui<Text>("TrophyText", panel.transform));
            Set(panel, "mainText", Ui<Text>("MainText", panel.transform));
        }

        /// <summary>The two-team arena with its ticket counter and the local player on team 0.</summary>
        private TeamRespawn OpenTeamArena()
        {
            TeamArena arena = OpenArena<TeamArena>("TeamArena", ArenasSettings.Current.teamArenas[0], ui => ScenePanel<TeamEndGame>(ui, panel =>
            {
                Set(panel, "partImage", Ui<Image>("Part", panel.transform));
                Set(panel, "teamsTickets", new[] { Ui<Text>("Team0", panel.transform), Ui<Text>("Team1", panel.transform) });
                foreach (string field in new[] { "killsCount", "deathCount", "stars", "trophy" })
                {
                    Set(panel, field, Ui<Text>(field, panel.transform));
                }

                foreach (string field in new[] { "endImage", "trophyImage", "winObj", "loseObj", "noTicketText" })
                {
                    Set(panel, field, Node(field, panel.transform));
                }

                Set(panel, "removeOnGameOver", new GameObject[0]);
                Set(panel, "greenTeamPoints", new[] { Node("Green0", panel.transform), Node("Green1", panel.transform) });
                Set(panel, "redTeamPoints", new[] { Node("Red0", panel.transform), Node("Red1", panel.transform) });
            }));
            TeamRespawn respawn = Build<TeamRespawn>("TeamRespawn");
            respawn.InitTeams(2, 50);
            Set(arena, "respawn", respawn);
            var player = new GameObject("Player");
            player.SetActive(false);
            BasePlayer.localPlayer = player.AddComponent<PlayerController>();
            typeof(BasePlayer).GetProperty("PlayerInfo").SetValue(BasePlayer.localPlayer, new BasePlayerInfo { team = 0 });
            return respawn;
        }
    }
}
