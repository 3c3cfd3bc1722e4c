using System;
using System.Linq;
using Io;
using Io.Helpers.SaveSystem;
using Io.Location;
using Io.Location.Arenas;
using Io.UI.EndGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Matches
{
    public class MatchLifecycleTests : MatchTest
    {
        [Fact]
        public void MatchStartsAfterTheLobbyWaitOnTheArenaTheMenuChose()
        {
            LocationSettings third = ArenasSettings.Current.simpleArenas[2];
            GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, third);
            GameManager.Instance.AddArgument(GameManager.LevelArguments.Enemie, "Old Rival");
            SimpleArena arena = null;
            Load("SimpleArena", () => arena = ArenaScene<SimpleArena>());
            Host.Frames(2);

            Assert.False(arena.IsGameRun);
            Assert.True(loadingPanel.CurrentState);
            Assert.Empty(Players);
            RunUntilMatchStarts();

            Assert.Same(third, arena.Settings);
            Assert.Equal(third.cameraSize, Camera.main.orthographicSize);
            Assert.Equal(third.playerCount, Bots.Count());
            Assert.Contains(Bots, bot => bot.PlayerInfo.name == "Old Rival");
            Assert.All(Bots, bot => Assert.False(string.IsNullOrEmpty(bot.PlayerInfo.name)));
            Assert.Null(GameManager.Instance.GetArgument());
            Assert.False(loadingPanel.CurrentState);
            Assert.Equal(Mode.Classic, ArenaHelper.currentMode);
            AssertNoErrors();
        }

        [Fact]
        public void OnlineArenaWithoutConnectionSpawnsNobody()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            SimpleArena arena = null;
            Load("SimpleArena", () => arena = ArenaScene<SimpleArena>());
            Host.RunFor(6);

            Assert.False(arena.IsGameRun);
            Assert.Empty(Players);
        }

        [Fact]
        public void LostConnectionStopsTheMatchUntilItComesBack()
        {
            SimpleArena arena = null;
            Load("SimpleArena", () => arena = ArenaScene<SimpleArena>());
            RunUntilMatchStarts();

            Application.internetReachability = NetworkReachability.NotReachable;
            Host.Frames(2);
            Assert.False(arena.IsGameRun);

            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            Host.Frames(2);
            Assert.True(arena.IsGameRun);
            Host.RunFor(1);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void DueTutorialComesFirstAndKnowsWhereToReturn()
        {
            Saver.GetCurrenetSave().tutorialNeed = true;
            Load("SimpleArena", () => ArenaScene<SimpleArena>());
            Host.Frames(6);

            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
            Assert.Equal("SimpleArena", GameManager.Instance.Find(GameManager.LevelArguments.ArenaName).Value.Value);
        }

        [Fact]
        public void RunningRespawnWaitOpensTheEndPanelInsteadOfTheMatch()
        {
            Saver.GetCurrenetSave().endGameSave.lastEndGameTime = DateTime.UtcNow.Ticks;
            Saver.GetCurrenetSave().endGameSave.lastRespwanTime = 60;
            SimpleArena arena = null;
            Load("SimpleArena", () => arena = ArenaScene<SimpleArena>());
            Host.RunFor(6);

            Assert.True(BaseEndGame.IsNowShowing);
            Assert.False(loadingPanel.CurrentState);
            Assert.Empty(Players);
        }

        [Fact]
        public void CatchingUpTimeDuringTheLobbyWaitReturnsToTheMenu()
        {
            Load("SimpleArena", () => ArenaScene<SimpleArena>());
            Host.Frames(2);
            Host.SetPause(true);
            Host.Frames(10);
            Host.SetPause(false);
            Host.Frames(8);

            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Empty(Players);
        }

        [Fact]
        public void AnArenaLeftDuringTheLobbyWaitNoLongerReactsToCatchingUpTime()
        {
            Load("SimpleArena", () => ArenaScene<SimpleArena>());
            Host.Frames(2);
            Load("Bubbles", () => { });
            Host.SetPause(true);
            Host.Frames(10);
            Host.SetPause(false);
            Host.Frames(8);

            Assert.Equal("Bubbles", SceneManager.GetActiveScene().name);
        }
    }
}
