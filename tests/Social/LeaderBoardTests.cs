using System.Collections.Generic;
using GooglePlayGames;
using Io;
using Io.Location.Arenas;
using Io.SocialExtentions;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    public class LeaderBoardTests : GameTest
    {
        [Fact]
        public void ShowingSignsInAndOpensTheBoardOfTheModeLastPlayed()
        {
            LeaderBoard.ShowLeaderBoard();
            var arena = new GameObject("KillTheKingArena");
            arena.SetActive(false);
            ArenaHelper.currentArena = arena.AddComponent<KillTheKingArena>();
            ArenaHelper.currentMode = Mode.KillTheKing;
            LeaderBoard.ShowLeaderBoard();
            ArenaHelper.currentMode = Mode.Classic1;
            LeaderBoard.ShowLeaderBoard();

            Assert.True(LeaderBoard.IsAuthenticate);
            Assert.Equal(new[] { "LEADERBOARD_CLASSIC_ID", "LEADERBOARD_KING_ID", "LEADERBOARD_PRO_ID" }, PlayGamesPlatform.ShownBoards);
            Assert.Equal(GameManager.BackgroundWorkMode.Long, GameManager.BackgroundMode);
        }

        [Fact]
        public void ScoresReachTheBoardsOnlyWhenSignedInAndAboveZero()
        {
            LeaderBoard.ReportScoreClassic(12);
            LeaderBoard.Autentificate(null);
            LeaderBoard.ReportScoreSmash(0);
            LeaderBoard.ReportScoreSmash(7);
            LeaderBoard.ReportTrophyMain(30);
            LeaderBoard.ReportScorePro(5);

            Assert.Equal(new[]
            {
                new KeyValuePair<string, long>("LEADERBOARD_SMASH_ID", 7),
                new KeyValuePair<string, long>("LEADERBOARD_TROPHY_ID", 30),
                new KeyValuePair<string, long>("LEADERBOARD_PRO_ID", 5)
            }, PlayGamesPlatform.ReportedScores);
        }
    }
}
