using System.Linq;
using GameAnalyticsSDK;
using Io;
using Io.Helpers.SaveSystem;
using Io.Location;
using Io.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menus
{
    public class ModeSelectTests : MenuTest
    {
        private readonly ModeSelect modes;

        public ModeSelectTests()
        {
            BuildLoadingPanel();
            modes = BuildModeSelect();
        }

        private bool Locked(string mode)
        {
            return ModeButtons[mode].transform.Find("LockBack").gameObject.activeSelf;
        }

        private static LocationSettings QueuedArena
        {
            get { return (LocationSettings)GameManager.Instance.Find(GameManager.LevelArguments.SettingsNumber).Value.Value; }
        }

        [Fact]
        public void ClassicPlaysTheArenaTheTrophiesReach()
        {
            var save = Saver.GetCurrenetSave();
            save.Trophy = 300;
            save.Trophy = 260;

            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect);
            Assert.Equal("260", Get<Text>(modes, "trophy").text);
            Assert.Equal(new[] { "Classic", "Pro", "Survival", "Team", "King" }, ModeButtons.Keys.Where(m => !Locked(m)));

            modes.OnSimple();

            Assert.Same(ArenasSettings.Current.simpleArenas[2], QueuedArena);
            Assert.Equal(2, save.currentArena);
            Assert.Equal(2, save.maxCurrentArena);
            Assert.Contains("Design:Arena:UnlockNext:Arena:2", GameAnalytics.Events);
            Assert.Contains("Progression:Complete:Classic:0", GameAnalytics.Events);
            Assert.Contains("Progression:Start:Classic:2", GameAnalytics.Events);
            Assert.True(Loading.CurrentState);
            Assert.True(Host.RunUntil(() => ActiveScene == "SimpleArena", 10));
        }

        [Fact]
        public void ADroppedPlayerKeepsTheArenaUntilFiftyTrophiesBelowIt()
        {
            var save = Saver.GetCurrenetSave();
            save.currentArena = 2;
            save.maxCurrentArena = 2;
            save.Trophy = 210;
            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect);

            modes.OnDeath(ModeButtons["Survival"]);
            Assert.Same(ArenasSettings.Current.deathArenas[2], QueuedArena);
            Assert.Equal(2, save.currentArena);

            GameManager.Instance.RemoveArguments(GameManager.LevelArguments.SettingsNumber);
            save.Trophy = 199;
            modes.OnDeath(ModeButtons["Survival"]);
            Assert.Same(ArenasSettings.Current.deathArenas[1], QueuedArena);
            Assert.Equal(1, save.currentArena);
            Assert.Equal(2, save.maxCurrentArena);
            Assert.Contains("Progression:Fail:Survival:2", GameAnalytics.Events);
            Assert.Contains("Progression:Start:Survival:1", GameAnalytics.Events);
            Assert.True(Host.RunUntil(() => ActiveScene == "DeathArena", 10));
        }

        [Fact]
        public void KingUsesItsOwnTrophiesAndArenas()
        {
            var save = Saver.GetCurrenetSave();
            save.Trophy = 300;
            save.kingTrophy.Trophy = 400;
            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect);

            modes.OnKillTheKing(ModeButtons["King"]);

            Assert.Same(ArenasSettings.Current.killTheKing[2], QueuedArena);
            Assert.Equal(2, save.kingTrophy.currentArena);
            Assert.Equal(0, save.maxCurrentArena);
            Assert.Contains("Design:Arena:UnlockNextKing:Arena:2", GameAnalytics.Events);
            Assert.True(Host.RunUntil(() => ActiveScene == "KillTheKingArena", 10));
        }

        [Fact]
        public void SmashUsesItsOwnTrophiesAndArenas()
        {
            var save = Saver.GetCurrenetSave();
            save.Trophy = 500;
            save.smashTrophy.Trophy = 950;
            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect);

            modes.OnSmash(ModeButtons["Smash"]);

            Assert.Same(ArenasSettings.Current.smashArena[4], QueuedArena);
            Assert.Equal(4, save.smashTrophy.currentArena);
            Assert.True(Host.RunUntil(() => ActiveScene == "SmashArena", 10));
        }

        [Fact]
        public void ALockedModeOnlyBuzzes()
        {
            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect);
            Assert.True(Locked("Survival"));

            modes.OnDeath(ModeButtons["Survival"]);
            modes.OnTeam(ModeButtons["Team"]);

            Assert.True(Sounding(CantBuy));
            Assert.Null(GameManager.Instance.GetArgument(false));
            Assert.False(Loading.CurrentState);
            Assert.True(Shown(UILayout.Layout.ModeSelect));
        }

        [Fact]
        public void DuelNeedsFiftyChips()
        {
            Saver.GetCurrenetSave().Trophy = 800;
            Saver.GetCurrenetSave().duelChipps = 49;
            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect);

            modes.OnDuel(ModeButtons["Duel"]);
            Assert.True(Loading.duelArenaHint.activeSelf);
            Host.Frames(5);
            Assert.Equal("Loader", ActiveScene);

            Saver.GetCurrenetSave().duelChipps = 50;
            modes.OnDuel(ModeButtons["Duel"]);
            Assert.True(Host.RunUntil(() => ActiveScene == "DuelSelect", 10));
        }

        [Fact]
        public void TeamOpensTheTeamPickerAndBackReturnsToTheMenu()
        {
            Screen<UILayout>(UILayout.Layout.MainMenu);
            Screen<UILayout>(UILayout.Layout.TeamSelect);
            Saver.GetCurrenetSave().Trophy = 200;
            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect);

            modes.OnTeam(ModeButtons["Team"]);
            Assert.True(Shown(UILayout.Layout.TeamSelect));
            Assert.False(Shown(UILayout.Layout.ModeSelect));

            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect);
            Host.PressKey(KeyCode.Escape);
            Host.Frame();
            Assert.True(Shown(UILayout.Layout.MainMenu));
            Assert.False(Shown(UILayout.Layout.ModeSelect));
        }
    }
}
