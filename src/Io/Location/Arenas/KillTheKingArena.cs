/*
 * Runs a "king" match in which one entrant, chosen by its place in creation order, starts as the
 * top player with a score of 4; kills take effect only when the top player is involved.
 * CreateAllPlayer picks that index and a number of bots to hide. The base then creates the
 * entrants through CreatePlayer and CreateBot, which share currentPlayer to compare against
 * topPlayer. Everyone is put in team 4. After creation, entrants found outside the arena size are
 * pulled back along a line from the centre.
 */
namespace Io.Location.Arenas
{
    using System;
    using Helpers;
    using Location.AI;
    using Location.Respawns;
    using Location.Scores;
    using Network;
    using Player;
    using Player.Bot;
    using UnityEngine;

    public sealed class KillTheKingArena : AbstractArena<KingRespawnManager, KingScoreManager, KingAiSettingsController>
    {
        /// <summary>
        /// Creation index of the starting top player; 0 means the entrant created first.
        /// </summary>
        private int topPlayer;
        /// <summary>
        /// Creation counter shared by CreateBot and CreatePlayer.
        /// </summary>
        private int currentPlayer;
        /// <summary>
        /// Bots still to be hidden right after they initialize.
        /// </summary>
        private int killOnStart;

        /// <summary>Выбор случайного врага в арене.</summary>
        /// <param name="team">Команда игрока.</param>
        /// <returns>BasePlayer.</returns>
        public override BasePlayerInfo GetRandomEnemie(int team)
        {
            if (BasePlayer.allPlayers.Count <= 0)
            {
                return null;
            }

            return BasePlayer.allPlayers[UnityEngine.Random.Range(0, BasePlayer.allPlayers.Count)].PlayerInfo;
        }

        /// <summary>Создание всех игроков.</summary>
        protected override void CreateAllPlayer()
        {
            // The minimum size grows in proportion to botCount: 48 bots add 65, and 24 add 32.5.
            this.minSize += 65f * (this.botCount / 48f);

            var baseCreate = this.MinimazeBack();
                while (baseCreate.MoveNext()) { } // Waity

            // Range(1, botCount) yields 1 to botCount - 1, so normally not the first entrant;
            // killOnStart below is 0 to botCount / 2 - 1.
            this.topPlayer = UnityEngine.Random.Range(1, this.botCount);
            this.killOnStart = UnityEngine.Random.Range(0, this.botCount / 2);
            // One chance in 21 (0 to 20) that the first entrant becomes top instead.
            if (UnityEngine.Random.Range(0, 21) == 0)
            {
                this.topPlayer = 0;
            }

            base.CreateAllPlayer();

            foreach (BasePlayer p in BasePlayer.allPlayers)
            {
                // Compares each coordinate's absolute value with the arena size on that axis.
                if (Mathf.Abs(p.Position.x) > ArenaHelper.currentArena.CurrentArenaSize.x ||
                    Mathf.Abs(p.Position.y) > ArenaHelper.currentArena.CurrentArenaSize.y)
                {
                    // Casts from the centre to the player against layer mask 1 and moves the head
                    // to the first hit; with no hit, the player stays put.
                    RaycastHit2D hit = Physics2D.Linecast(new Vector2(0, 0), p.Position, 1);
                    if (hit.collider != null)
                    {
                        p.HeadTransform.position = hit.point;
                    }
                }
            }
        }

        public override bool IsFirstKillSecond(BasePlayerInfo first, BasePlayerInfo second)
        {
            // Fights between two ordinary entrants never count.
            return first.basePlayer == BasePlayer.topPlayer || second.basePlayer == BasePlayer.topPlayer;
        }

        /// <summary>Создание бота.</summary>
        /// <param name="playerInfo">Данные, о игроке.</param>
        /// <param name="playerPosition">Позиция игрока.</param>
        /// <returns>Возвращение контроллера созданного бота.</returns>
        public override BotController CreateBot(BasePlayerInfo playerInfo, Vector2 playerPosition)
        {
            BotController bot = base.CreateBot(playerInfo, playerPosition);

            if (this.topPlayer != 0)
            {
                // Only when the top index is not 0, every bot is given a preset score: 0 one time
                // in ten, otherwise 5 to 24.
                this.scoreManager.SetOnlyScore(playerInfo, UnityEngine.Random.Range(0, 10) == 0 ? 0 : UnityEngine.Random.Range(5, 25));
            }

            if (this.topPlayer == this.currentPlayer)
            {
                // The top bot starts inside the unit circle mapped through ArenaHelper, with score
                // 4.
                bot.transform.position = ArenaHelper.TransformPoint(UnityEngine.Random.insideUnitCircle);
                bot.Score = 4;
            }
            else
            {
                bot.Score = 0;

                if (this.topPlayer != 0)
                {
                    bot.transform.position = Spawner.Current.GetRandomDirectionPoint(new Vector2(0f, 0f));
                    // The first killOnStart non-top bots created are flagged to hide after they
                    // initialize.
                    if (this.killOnStart > 0)
                    {
                        --this.killOnStart;
                        bot.hideAfterInitialize = true;
                    }
                }
                else
                {
                    // When the first entrant is top, the other bots use ordinary spawn points and
                    // none are hidden.
                    bot.transform.position = Spawner.Current.GetRandomSpawnPoint(playerInfo, false);
                }
            }

            this.currentPlayer++;

            // One shared team number for every entrant.
            playerInfo.team = 4;
            bot.SetPlayerTeam();

            return bot;
        }

        /// <summary>Создание игрока.</summary>
        /// <param name="playerInfo">Данные, о игроке.</param>
        /// <returns>Возвращение контроллера созданного игрока.</returns>
        public override PlayerController CreatePlayer(BasePlayerInfo playerInfo)
        {
            PlayerController playerController = base.CreatePlayer(playerInfo);

            if (this.topPlayer == this.currentPlayer)
            {
                // A top local player starts at the origin, and the score manager is told it was
                // top and not to play its effect.
                playerController.transform.position = Vector3.zero;
                playerController.Score = 4;
                this.scoreManager.IsWasTop = true;
                this.scoreManager.DoNotPlayEffect = true;
            }
            else
            {
                playerController.transform.position = Spawner.Current.GetRandomSpawnPoint(playerInfo, false);
                playerController.Score = 0;
            }
            this.currentPlayer++;

            playerInfo.team = 4;
            playerController.SetPlayerTeam();

            return playerController;
        }

        protected override void SetScene()
        {
            Ads.AnaliticsManager.SetScreen("Gameplay", "KillTheKing");
        }
    }
}
