/*
 * Stores rival messages as JSON under one PlayerPrefs key and returns the one whose send time lies
 * a few minutes in the past.
 */
using UnityEngine;

namespace Io.SocialExtentions.LocalNotifications.Recivers
{
    public class EnemieMessagesController
    {
        public static void SaveNewEnemieMessages(EnemieMessages enemieMessages)
        {
            PlayerPrefs.SetString("EnemieMessages", JsonUtility.ToJson(enemieMessages));
        }

        public static void CleanEnemieMessages()
        {
            PlayerPrefs.SetString("EnemieMessages", string.Empty);
        }

        public static string GetCurrentMessages()
        {
            var json = PlayerPrefs.GetString("EnemieMessages");
            // Missing, cleared or unreadable data all yield null.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            EnemieMessages currentEnemieMessages;
            try
            {
                currentEnemieMessages = JsonUtility.FromJson<EnemieMessages>(json);
            }
            catch
            {
                return null;
            }

            var have = false;
            var timeSended = float.MaxValue;
            var index = -1;

            for (int i = 0; i < currentEnemieMessages.time.Length; i++)
            {
                // Each time entry is read as a tick count and gets its own random limit of 5 to 10
                // minutes. Entries in the future or past their limit are skipped. For example,
                // with entries 3 and 7 minutes old, 3 always passes, 7 passes only if its limit
                // exceeds 7, and 3 wins as the smaller age.
                var minute = (float)(System.DateTime.Now - new System.DateTime(currentEnemieMessages.time[i])).TotalMinutes;
                if (minute > 0 && minute < Random.Range(5f, 10f))
                {
                    if (minute < timeSended)
                    {
                        have = true;
                        timeSended = minute;

                        index = i;
                    }
                }
            }

            if (have)
            {
                // enemie is indexed by the position found in time, so both arrays must line up.
                return currentEnemieMessages.enemie[index];
            }

            return null;
        }
    }
}
