/*
 * Declares the arena contract that game code uses to create the player and bots, report score,
 * alive status and stars, work out respawns and enemy relations, and move the game through stop,
 * resume, end and minimize. The Mode enum lists the game modes.
 */
using System;
using UnityEngine;

namespace Io.Location.Arenas
{
    public interface IArena
    {
        event Action GameRunChange;

        /// <summary>
        /// The arena size is exposed twice, once as a percentage and once as an absolute vector.
        /// </summary>
        Vector2 CurrentArenaSizePercent { get; }
        Vector2 CurrentArenaSize { get; }
        int BotCount { get; }
        int LeftBotCount { get; }

        bool IsGameRun { get; }
        bool IsGameEnd { get; }
        bool SpawnRandom { get; }

        LocationSettings Settings { get; }

        Player.PlayerController CreatePlayer(BasePlayerInfo playerInfo);
        /// <summary>
        /// Unlike CreatePlayer, bot creation takes an explicit position vector.
        /// </summary>
        Player.Bot.BotController CreateBot(BasePlayerInfo playerInfo, Vector2 playerPosition);
        void ReportScore(BasePlayerInfo info, int score);
        void ReportStatus(BasePlayerInfo info, bool isAlive);
        void ReportStars(int stars);
        /// <summary>
        /// onRespawn receives two flags; doInitialDelay defaults to true.
        /// </summary>
        void CalculateRespawn(BasePlayerInfo info, BaseEndGameStatistic endGameStatistic, Action<bool, bool> onRespawn, bool doInitialDelay = true);
        /// <summary>
        /// The two arguments are named first and second, so swapping them asks a different
        /// question.
        /// </summary>
        bool IsFirstKillSecond(BasePlayerInfo first, BasePlayerInfo second);
        void PlayerExit(BasePlayerInfo info);
        bool IsEnemy(BasePlayerInfo self, BasePlayerInfo enemy);
        void StopGame();
        void EndGame();
        void ResumeGame();
        void StartMinimaze();
        BasePlayerInfo GetRandomEnemie(int team);
    }

    public enum Mode
    {
        Classic,
        Classic1,
        Team2,
        Team3,
        Team4,
        KillTheKing,
        DeathMatch,
        Smash,
        Offline,
        /// <summary>
        /// Members have implicit values from Classic at 0 up to Duel at 9, so inserting or
        /// reordering members renumbers every later one.
        /// </summary>
        Duel,
    }
}
