/*
 * Runs a last-one-standing match in which eliminated entrants do not return, and a running count
 * of remaining entrants decides when it ends. Start sets that count to BotCount, which is twice
 * the configured botCount, and gives the respawn manager botCount reserve bots, so half the field
 * enters after the start. Each death reported to ReportStatus lowers the count. The first time it
 * reaches five or fewer, every bot's brain moves up the death-arena list. At one or fewer the
 * match ends, and a surviving local player sees the win animation.
 */
namespace Io.Location.Arenas
{
    using System;
    using System.Collections;
    using System.Linq;
    using AI;
    using Player;
    using Player.Bot;
    using Respawns;
    using Scores;
    using UI;
    using UnityEngine;

    public sealed class DeathMatchArena : AbstractArena<OneTimeRespawn, DeathScoreManager, BaseAiSettingsController>
    {
        /// <summary>
        /// Entrants still in the match, set in Start and lowered once per death in ReportStatus.
        /// </summary>
        private int leftPlayers;
        /// <summary>
        /// Latch so the brain upgrade in ReportStatus runs only once per match.
        /// </summary>
        private bool isBrainChanged;

        #region Переопределенные свойства.

        /// <summary>Задает количество имен, что должны быть загружены для игрока.</summary>
        protected override int requireNames
        {
            get
            {
                // Three names per configured bot; for example, botCount 10 asks for 30 names.
                return this.botCount * 3;
            }
        }

        /// <summary>Gets количесвто ботов в игре.</summary>
        public override int BotCount
        {
            get
            {
                // Twice the configured botCount: with botCount 10, the 9 bots and the player
                // created at the start plus the 10 reserve bots make 20.
                return this.botCount * 2;
            }
        }

        /// <summary>Gets количество ботов, которое осталось в игре на данный момент.</summary>
        public override int LeftBotCount
        {
            get
            {
                // Living players plus the reserve bots the respawn manager has not yet spawned.
                return BasePlayer.allPlayers.Count + this.respawn.additionalBots;
            }
        }

        #endregion

        #region Переопределенные методы.

        /// <summary>Запуск класса.</summary>
        /// <returns>Токен ожидания.</returns>
        protected override IEnumerator Start()
        {
            // The counters below are set only after the base setup has run.
            yield return base.Start();

            this.currentBot = 0;
            if (this.respawn != null)
            {
                // The number of reserve bots equals the configured botCount; this is skipped when
                // there is no respawn manager.
                this.respawn.additionalBots = this.botCount;
            }

            // The count starts at the full total, e.g. 20 for botCount 10.
            this.leftPlayers = this.BotCount;
        }

        public override BotController CreateBot(BasePlayerInfo playerInfo, Vector2 playerPosition)
        {
            BotController bot = base.CreateBot(playerInfo, playerPosition);
            // Every bot in this mode starts with a score of zero.
            playerInfo.basePlayer.Score = 0;
            return bot;
        }

        public override void CalculateRespawn(BasePlayerInfo info, BaseEndGameStatistic endGameStatistic, Action<bool, bool> onRespawn, bool doInitialDelay)
        {
            // Bots go through the AI respawn path; the local player goes through the player path,
            // which also receives the statistics and the delay flag.
            if (!info.basePlayer.ControllLocal)
            {
                this.respawn.RespawnAi(onRespawn, info);
            }
            else
            {
                this.respawn.RespawnPlayer(onRespawn, info, endGameStatistic, doInitialDelay);
            }
        }

        /// <summary>Создание всех игроков.</summary>
        protected override void CreateAllPlayer()
        {
            // Sized for the full total of twice botCount, reserve bots included.
            this.characterCreatorHelper = new CharacterCreatorHelper(this.botCount * 2, 1, 1, false, this.Settings);

            BasePlayerInfo playerInfo = new BasePlayerInfo();
            this.CreatePlayer(playerInfo);

            // botCount - 1 bots join the player, so botCount entrants start on the field.
            for (int i = 0; i < (this.botCount - 1); i++)
            {
                BasePlayerInfo info = new BasePlayerInfo();
                this.CreateBot(info, playerInfo.basePlayer.Position);
            }

            // The player is moved to a random spawn point only after the bots were placed around
            // its first position.
            playerInfo.basePlayer.transform.position = Network.Spawner.Current.GetRandomDirectionPointToSpawn(Vector2.zero);
        }

        /// <summary>
        /// Decides whether a kill between two entrants takes effect: a fight involving the local
        /// player always does, a fight between two non-visible bots does one time in three, and any
        /// other fight does.
        /// </summary>
        public override bool IsFirstKillSecond(BasePlayerInfo first, BasePlayerInfo second)
        {
            // Когда наши дерутся, кто кого развел, главное чтобы был бой, емае.
            if (first.basePlayer.ControllLocal || second.basePlayer.ControllLocal)
            {
                return true;
            }

            if (!first.basePlayer.IsVisible && !second.basePlayer.IsVisible)
            {
                // Range(0, 3) gives 0, 1 or 2, so this is true one time in three.
                return (UnityEngine.Random.Range(0, 3) == 0);
            }

            return true;
        }

        public override void ReportStatus(BasePlayerInfo info, bool isAlive)
        {
            if (!isAlive)
            {
                // The dead entrant is dropped from scoring as well as from the count.
                this.leftPlayers--;
                this.scoreManager.RemoveMe(info);

                // For example, starting from 20, the nineteenth death leaves 1 and ends the match.
                if (this.leftPlayers <= 1)
                {
                    this.IsGameEnd = true;
                    this.IsGameRun = false;

                    // The win animation plays only for a local player still listed among all
                    // players and not immortal.
                    BasePlayer localPlayer = BasePlayer.allPlayers.FirstOrDefault(p => p.ControllLocal);
                    if (localPlayer != null && !localPlayer.IsImmortal)
                    {
                        this.scoreManager.UpdateScoreView();

                        AnimationUI.Play("MatchWin", () =>
                            {
                                BaseEndGameStatistic endGameStatistic = BasePlayer.localPlayer.GetEndGameStatistic();
                                // After the animation, the local player's statistics go down the
                                // player respawn path, since that player is controlled locally;
                                // the callback does nothing.
                                this.CalculateRespawn(BasePlayer.localPlayer.PlayerInfo, endGameStatistic, (resp, nameChange) => { }, false);
                            });
                    }
                }
                else if (this.leftPlayers <= 5 && !this.isBrainChanged)
                {
                    this.isBrainChanged = true;

                    foreach (BasePlayer p in BasePlayer.allPlayers)
                    {
                        if (!p.ControllLocal)
                        {
                            BotController b = (BotController)p;
                            // Each bot's settings move two entries along the death-arena list; see
                            // GetNextBrain.
                            b.SetBrain(this.GetNextBrain(b.locationSettings, 2));
                        }
                    }
                }
            }
        }

        /// <summary>Выбор случайного врага в арене.</summary>
        /// <param name="team">Команда игрока.</param>
        /// <returns>BasePlayer.</returns>
        public override BasePlayerInfo GetRandomEnemie(int team)
        {
            if (BasePlayer.allPlayers.Count <= 0)
            {
                return null;
            }

            // Picks uniformly among all living players, ignoring team; returns null when no one is
            // alive.
            return BasePlayer.allPlayers[UnityEngine.Random.Range(0, BasePlayer.allPlayers.Count)].PlayerInfo;
        }

        /// <summary>
        /// Finds the current settings in the death-arena list and returns the entry increase steps
        /// later, clamped to the last entry; settings not in the list come back unchanged. For
        /// example, with five entries and the current one at index 3, an increase of 2 gives index
        /// 5, which is past the end, so index 4 is returned.
        /// </summary>
        private LocationSettings GetNextBrain(LocationSettings currentBrain, int increase)
        {
            for (int i = 0; i < ArenasSettings.Current.deathArenas.Length; ++i)
            {
                if (ArenasSettings.Current.deathArenas[i] == currentBrain)
                {
                    if ((i + increase) >= ArenasSettings.Current.deathArenas.Length)
                    {
                        return ArenasSettings.Current.deathArenas[ArenasSettings.Current.deathArenas.Length - 1];
                    }

                    return ArenasSettings.Current.deathArenas[i + increase];
                }
            }

            return currentBrain;
        }

        protected override void SetScene()
        {
            // Reports the screen to analytics under the "Survival" label.
            Ads.AnaliticsManager.SetScreen("Gameplay", "Survival");
        }

        #endregion
    }
}
