/*
 * Reports scores to Google Play Games leaderboards and shows them, with one board per game mode
 * plus trophy boards. Showing and reporting both check authentication first. Showing starts
 * sign-in and then retries, while reporting drops the score when the player isn't signed in.
 * ShowLeaderBoard chooses the board from the current mode, and ShowBoard does the actual display.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Io.Location.Arenas;
using System;
using UnityEngine;

namespace Io.SocialExtentions
{
    public static class LeaderBoard
    { 
        private static string LeaderboardId = "LEADERBOARD_CLASSIC_ID";
        private static string LeaderboardSmashId = "LEADERBOARD_SMASH_ID";
        private static string LeaderboardKingId = "LEADERBOARD_KING_ID";
        private static string LeaderboardProId = "LEADERBOARD_PRO_ID";

        private static string LeaderboardTrophyId = "LEADERBOARD_TROPHY_ID";
        private static string LeaderboardTrophySmashId = "LEADERBOARD_TROPHY_SMASH_ID";
        private static string LeaderboardTrophyKingId = "LEADERBOARD_TROPHY_KING_ID";

        public static bool IsAuthenticate
        {
            get
            {
                // A missing platform instance counts as not authenticated.
                if (PlayGamesPlatform.Instance == null || !PlayGamesPlatform.Instance.IsAuthenticated())
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without subscribers.
        /// </summary>
        public static event Action OnAuthenticate = () => { };

        public static void Autentificate(Action<bool, string> callback)
        {
            if (!IsAuthenticate)
            {
                // Without a callback, the sign-in result is only written to the log.
                if (callback != null)
                PlayGamesPlatform.Instance.Authenticate(callback, false);
                else
                    PlayGamesPlatform.Instance.Authenticate((b,s)=> { Debug.Log(b + " ---------- " + s); }, false);
            }
            else
            {
                // When already signed in, the callback fires at once with true and a fixed
                // message, without contacting the service.
                if (callback != null)
                    callback(true, "Already authenticate");
            }
        }

        public static void Init()
        {
                
        }

        public static void ShowLeaderBoard()
        {
            if (IsAuthenticate)
            {
                // Set before the leaderboard UI opens, as the Facebook calls do before leaving the
                // game.
                GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Long;

                // With no current arena, or with a mode not listed, the classic board is shown.
                // The team, deathmatch and offline modes share the classic board too, and Classic1
                // uses the pro board.
                if (ArenaHelper.currentArena != null)

                    switch (ArenaHelper.currentMode)
                    {
                        case Mode.Classic:
                        case Mode.Team2:
                        case Mode.Team3:
                        case Mode.Team4:
                        case Mode.DeathMatch:
                        case Mode.Offline:
                            ShowBoard(LeaderboardId);
                            break;

                        case Mode.KillTheKing:
                            ShowBoard(LeaderboardKingId);
                            break;

                        case Mode.Smash:
                            ShowBoard(LeaderboardSmashId);
                            break;

                        case Mode.Classic1:
                            ShowBoard(LeaderboardProId);
                            break;

                        default:
                            ShowBoard(LeaderboardId);
                            break;
                    }
                else
                    ShowBoard(LeaderboardId);
            }

            else
                Autentificate((b, s) =>
                {
                    // After a successful sign-in the method calls itself again, now taking the
                    // authenticated branch.
                    if (b)
                    {
                        ShowLeaderBoard();
                    }
                    else
                    {
                        Debug.Log(b + " ---------- " + s);
                    }
                });
        }

        public static void ReportScoreClassic(int score)
        {
            SendToBoard(LeaderboardId, score);
        }

        public static void ReportScoreSmash(int score)
        {
            SendToBoard(LeaderboardSmashId, score);
        }

        public static void ReportScoreKing(int score)
        {
            SendToBoard(LeaderboardKingId, score);
        }

        public static void ReportScorePro(int score)
        {
            SendToBoard(LeaderboardProId, score);
        }

        public static void ReportTrophyMain(int trophy)
        {
            SendToBoard(LeaderboardTrophyId, trophy);
        }

        public static void ReportTrophySmash(int bestTrophy)
        {
                        SendToBoard(LeaderboardTrophySmashId, bestTrophy);

        }

        public static void ReportTrophyKing(int bestTrophy)
        {
                        SendToBoard(LeaderboardTrophyKingId, bestTrophy);

        }

        /// <summary>
        /// Values of zero or below are ignored; for example, a score of 0 never reaches the board.
        /// The int scores from the public methods widen to long here.
        /// </summary>
        private static void SendToBoard(string id, long value)
        {
            if(value <= 0)
            {
                return;
            }
            Debug.Log(id +" - " + value);
            // Reports made while unauthenticated are dropped, not queued or retried.
            if (IsAuthenticate)
                PlayGamesPlatform.Instance.ReportScore(value, id, (b) => {       
                    Debug.Log("LEADERBOARD insert - " + b); });
        }

        private static void ShowBoard(string id)
        {
            if (IsAuthenticate)
            {
                // The authenticated path shows all-time scores.
                PlayGamesPlatform.Instance.ShowLeaderboardUI(id, LeaderboardTimeSpan.AllTime, (status) => { Debug.Log("UI status - " + status); });
            }
            else
            {
                Autentificate((b, s) => 
                {
                    if (b)
                    {
                        // OnAuthenticate is raised only here, after a sign-in started by
                        // ShowBoard, and the board is then shown without a time span argument.
                        OnAuthenticate();
                        PlayGamesPlatform.Instance.ShowLeaderboardUI(id);
                    }
                    else
                    {
                        Debug.Log(b + " ---------- " + s);
                    }
                });
            }
        }
    }
}
