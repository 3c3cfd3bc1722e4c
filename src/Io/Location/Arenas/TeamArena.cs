/*
 * Runs a two-team match with the local player on a randomly chosen side. CreateAllPlayer fills
 * both teams, then sets up the respawn manager's teams and picks "wolf" bots and fast bots.
 * ReportStatus keeps a list of living entrants per team. After each death during the match, it
 * ends the game once every team but one has no living members and no respawn points left, then
 * plays the win or lose animation before handing statistics to the respawn manager. Kills between
 * teammates never count, and each wolf bot periodically kills a random non-visible bot of either
 * team.
 */
namespace Io.Location.Arenas
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using AI;
    using Assets.Scripts.Helpers;
    using Helpers;
    using Location.Respawns;
    using Network;
    using Player;
    using Player.Bot;
    using Scores;
    using UI;
    using UI.EndGame;
    using UnityEngine;
    using Random = UnityEngine.Random;

    public class TeamArena : AbstractArena<TeamRespawn, TeamScoreManager, TeamAiSettingController>
    {
        /// <summary>
        /// Hidden when the match ends.
        /// </summary>
        [SerializeField] private GameObject noTickets;

        /// <summary>
        /// Living entrants per team, indexed by team number 0 or 1 and kept by ReportStatus.
        /// </summary>
        protected List<BasePlayerInfo>[] players;
        /// <summary>
        /// Bots chosen in CreateBigBadWolfs; zero to two of them.
        /// </summary>
        protected BotController[] bigBadWolfs;

        #region Переопределенные свойства.

        /// <summary>Задает количество имен, что должны быть загружены для игрока.</summary>
        protected override int requireNames
        {
            get
            {
                return this.botCount * 2;
            }
        }

        public override int BotCount
        {
            get
            {
                // Twice the configured botCount, e.g. 20 for botCount 10, ten per side.
                return this.botCount * 2;
            }
        }

        /// <summary>Gets количество ботов, которое осталось в игре на данный момент.</summary>
        public override int LeftBotCount
        {
            get
            {
                // Only players currently alive are counted.
                return BasePlayer.allPlayers.Count;
            }
        }

        public override bool SpawnRandom
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Переопределенные методы.

        protected override void CreateAllPlayer()
        {
            // strongerEnemy acts as a probability against Random.value in 0 to 1; for example,
            // 0.25 makes about one match in four a strong one.
            bool isAllStrong = UnityEngine.Random.value < Assets.Scripts.Helpers.GameSettings.Loaded.strongerEnemy;

            if (!isAllStrong)
            {
                // In a normal match the helper is sized for botCount; a strong match creates it
                // inside the branch below for botCount + 3.
                this.characterCreatorHelper = new CharacterCreatorHelper(this.botCount, 2, 0, false, this.Settings);
            }

            this.scoreManager.InitTeams(this.respawn);

            this.players = new List<BasePlayerInfo>[2];
            this.players[0] = new List<BasePlayerInfo>(this.botCount);
            this.players[1] = new List<BasePlayerInfo>(this.botCount);

            // Coin flip: on 1 the player joins team 0 after its bot teammates; on 0 the player
            // joins team 1 and is created last.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                if (isAllStrong)
                {
                    this.characterCreatorHelper = new CharacterCreatorHelper(this.botCount + 3, 2, 0, true, this.Settings);
                }

                // The player's team gets botCount - 1 bots, or botCount - 4 in a strong match;
                // with botCount 10, that is 9 or 6 bots plus the player.
                for (var i = 0; i < (this.botCount - 1 + (isAllStrong ? -3 : 0)); i++)
                {
                    BasePlayerInfo info = new BasePlayerInfo();
                    info.team = 0;
                    this.CreateBot(info, Vector2.zero);
                    info.basePlayer.Score = 0;
                    info.basePlayer.SetPlayerTeam();
                }

                BasePlayerInfo playerInfo = new BasePlayerInfo();
                playerInfo.team = 0;
                this.CreatePlayer(playerInfo);
                playerInfo.basePlayer.Score = 0;
                playerInfo.basePlayer.SetPlayerTeam();

                // The other team gets botCount bots, or botCount + 3 in a strong match, so with
                // botCount 10 a strong match is 7 against 13 and the total stays 20.
                for (int i = 0; i < (this.botCount + (isAllStrong ? 3 : 0)); i++)
                {
                    BasePlayerInfo info = new BasePlayerInfo();
                    info.team = 1;
                    this.CreateBot(info, Vector2.zero);
                    info.basePlayer.Score = 0;
                    info.basePlayer.SetPlayerTeam();
                }
            }
            else
            {
                if (isAllStrong)
                {
                    this.characterCreatorHelper = new CharacterCreatorHelper(this.botCount + 3, 2, 1, true, this.Settings);
                }

                for (int i = 0; i < (this.botCount + (isAllStrong ? 3 : 0)); i++)
                {
                    BasePlayerInfo info = new BasePlayerInfo();
                    info.team = 0;
                    this.CreateBot(info, Vector2.zero);
                    info.basePlayer.Score = 0;
                    info.basePlayer.SetPlayerTeam();
                }

                for (int i = 0; i < (this.botCount - 1 + (isAllStrong ? -3 : 0)); i++)
                {
                    BasePlayerInfo info = new BasePlayerInfo();
                    info.team = 1;
                    this.CreateBot(info, Vector2.zero);
                    info.basePlayer.Score = 0;
                    info.basePlayer.SetPlayerTeam();
                }

                BasePlayerInfo playerInfo = new BasePlayerInfo();
                playerInfo.team = 1;
                this.CreatePlayer(playerInfo);
                playerInfo.basePlayer.Score = 0;
                playerInfo.basePlayer.SetPlayerTeam();
            }

            // Respawn teams are set up only after every entrant exists; the helper is then
            // dropped, and the wolves are picked from the full field.
            this.respawn.InitTeams(2, 50);
            this.characterCreatorHelper = null;
            this.CreateBigBadWolfs();
        }

        public override bool IsFirstKillSecond(BasePlayerInfo first, BasePlayerInfo second)
        {
            // Teammates never kill each other.
            if (first.team == second.team)
            {
                return false;
            }

            // A wolf as victim survives more often: when neither side is visible, the kill counts
            // only when Range(0, 3) yields 1, one time in three.
            if (this.bigBadWolfs.Contains(second.basePlayer) && !first.basePlayer.IsVisible && !second.basePlayer.IsVisible)
            {
                return (UnityEngine.Random.Range(0, 3) == 1);
            }

            return true;
        }

        /// <summary>Данные о прогрессе игрока.</summary>
        /// <param name="info">Информация об игроке.</param>
        /// <param name="isAlive">Сообщить о статусе игрока ВЫЖИВ или УМЕР.</param>
        public override void ReportStatus(BasePlayerInfo info, bool isAlive)
        {
            if (isAlive)
            {
                // Entrants are added on an alive report and removed on a death report.
                this.players[info.team].Add(info);
            }
            else
            {
                this.players[info.team].Remove(info);
            }

            // The end check runs only for a death during a running match.
            if (!this.IsGameRun || isAlive)
            {
                return;
            }

            int teamsDead = 0;
            int winTeamIndex = -1;

            for (int i = 0; i < this.players.Length; i++)
            {
                // A team is out when it has no living members and no respawn points; otherwise its
                // index becomes the winner candidate. If both teams are out, the index stays -1
                // and the local player loses.
                if (this.players[i].Count <= 0 && this.respawn.teamToRespawnPoints[i] <= 0) { teamsDead++; }
                else { winTeamIndex = i; }
            }

            // With two teams, one team being out is enough.
            if (teamsDead >= (this.players.Length - 1))
            {
                this.IsGameRun = false;
                this.IsGameEnd = true;
                // BasePlayer.localPlayer must be set here; its team decides the outcome.
                bool isWinner = BasePlayer.localPlayer.PlayerInfo.team == winTeamIndex;

                string animationKey = isWinner ? "MatchWin" : "MatchLose";

                this.noTickets.SetActive(false);

                // If the end-game screen is already up, the animation is skipped and life time is
                // zeroed before the statistics go to the respawn manager.
                if (!BaseEndGame.IsNowShowing)
                {
                    AnimationUI.Play(animationKey, () =>
                        {
                            BaseEndGameStatistic endGameStatistic = BasePlayer.localPlayer.GetEndGameStatistic();
                            this.respawn.PlayerEndGame(endGameStatistic, isWinner);
                        });
                }
                else
                {
                    BaseEndGameStatistic endGameStatistic = BasePlayer.localPlayer.GetEndGameStatistic();
                    endGameStatistic.liveTime = 0;
                    this.respawn.PlayerEndGame(endGameStatistic, isWinner);
                }
            }
        }

        public Dictionary<int, int> GetTeamsPoints()
        {
            // Returns the respawn manager's own dictionary, so changes to it reach the respawn
            // manager.
            return this.respawn.teamToRespawnPoints;
        }

        /// <summary>Выбор случайного врага в арене.</summary>
        /// <param name="team">Команда игрока.</param>
        /// <returns>BasePlayer.</returns>
        public override BasePlayerInfo GetRandomEnemie(int team)
        {
            // Team 0 gets team 1's list; any other team gets team 0's.
            List<BasePlayerInfo> enemies = this.players[team == 0 ? 1 : 0];

            if (enemies.Count <= 0)
            {
                return null;
            }

            return enemies[Random.Range(0, enemies.Count)];
        }

        protected override void SetScene()
        {
            Ads.AnaliticsManager.SetScreen("Gameplay", "Team2");
        }

        #endregion

        #region Методы.

        protected void CreateBigBadWolfs()
        {
            // Range(0, 3) gives zero, one or two wolves.
            this.bigBadWolfs = new BotController[Random.Range(0, 3)];
            if (this.bigBadWolfs.Length >= 1)
            {
                // Bots are shuffled by a random sort key and the first ones become wolves, so
                // there must be at least as many bots as wolves.
                BasePlayer[] bigWilfs = BasePlayer.allPlayers.Where(c => c is BotController).OrderBy(c => Random.value).ToArray();
                for (int i = 0; i < this.bigBadWolfs.Length; i++)
                {
                    this.bigBadWolfs[i] = bigWilfs[i] as BotController;
                    // Each wolf runs its own coroutine on this arena.
                    StartCoroutine(this.BigBadWolfsEatYou(this.bigBadWolfs[i]));
                }
            }

            // One to three fast bots are drawn from a fresh shuffle, so they may also be wolves.
            int fasters = Random.Range(1, 4);
            if (fasters >= 1)
            {
                BasePlayer[] fastWilfs = BasePlayer.allPlayers.Where(c => c is BotController).OrderBy(c => Random.value).ToArray();
                for (int i = 0; i < fasters; i++)
                {
                    BotController fw = (BotController)fastWilfs[i];
                    // Each of the three boost modifiers is multiplied by its own factor between
                    // 1.1 and 1.5.
                    fw.boostRollbackModificator *= Random.Range(1.1f, 1.5f);
                    fw.boostSpeedModificator *= Random.Range(1.1f, 1.5f);
                    fw.boostTimeModificator *= Random.Range(1.1f, 1.5f);
                }
            }
        }

        /// <summary>
        /// Runs until the match is decided: every 3 to 5 seconds the living wolf kills one random
        /// bot that is alive, set up, mortal, off screen and not itself a wolf. The kill ignores team.
        /// </summary>
        protected IEnumerator BigBadWolfsEatYou(BotController wolf)
        {
            while (!this.IsGameEnd)
            {
                // Range(3, 6) gives 3, 4 or 5 whole seconds.
                yield return new WaitForSeconds(Random.Range(3, 6));

                List<BasePlayer> playerThatCanBeEated = new List<BasePlayer>();
                for (int i = 0; i < BasePlayer.allPlayers.Count; i++)
                {
                    BasePlayer p = BasePlayer.allPlayers[i];
                    if (!p.isDead && p.IsInit && !p.IsImmortal && !p.IsVisible && !p.ControllLocal && !this.bigBadWolfs.Contains(p))
                    {
                        playerThatCanBeEated.Add(p);
                    }
                }

                // Checked again after the wait, since the wolf may have died or the match may have
                // ended in the meantime.
                if (playerThatCanBeEated.Count > 0 && !wolf.isDead && !this.IsGameEnd)
                {
                    playerThatCanBeEated[Random.Range(0, playerThatCanBeEated.Count)].DoKillBy(wolf);
                }
            }
        }

        #endregion
    }
}
