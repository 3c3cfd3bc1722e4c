/*
 * Holds a table of recorded scores for each mode group and turns a player's result into the share
 * of recorded results it matches or beats. GetScores fills the static databaseScore. It reads a
 * local JSON cache if the last server load was under a day ago, and otherwise reads the Scores151
 * node in Firebase once the controller is ready; GetFromDatabase then rewrites the cache.
 * UploadNewResult moves one count from the old score bucket to the new one inside a Firebase
 * transaction, at most once a day. GetResult only reads the tables. DatabaseScore converts its
 * dictionaries to arrays so JsonUtility can store them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Database;
using Firebase.Extensions;
using Io.Location.Arenas;
using UnityEngine;

namespace Io.Assets.Scripts.Helpers
{
    public class ScoreManager
    {
        /// <summary>
        /// A shared static lock, so runs of the transaction handler that overlap take turns
        /// touching the snapshot and the save data.
        /// </summary>
        private static object transactionLock = new object();
        /// <summary>
        /// Null until GetScores has loaded the cache or GetFromDatabase has completed; until then
        /// GetResult returns 0 with isResultFound false.
        /// </summary>
        private static DatabaseScore databaseScore;

        /// <summary>
        /// The Classic, team, KillTheKing and DeathMatch modes share classicScores, Smash uses
        /// smashScores and Classic1 uses proScores. A mode not listed leaves percent at 0, so it
        /// counts as not found.
        /// </summary>
        public static float GetResult(Mode currentMode, int result, out bool isResultFound)
        {
            isResultFound = false;
            if (databaseScore == null)
                return 0;
            float percent = 0;
            switch (currentMode)
            {
                case Mode.Classic:
                case Mode.Team2:
                case Mode.Team3:
                case Mode.Team4:
                case Mode.KillTheKing:
                case Mode.DeathMatch:
                    percent = GetCurrentResFromDict(databaseScore.classicScores, result);
                    break;
                case Mode.Smash:
                    percent = GetCurrentResFromDict(databaseScore.smashScores, result);
                    break;
                case Mode.Classic1:
                    percent = GetCurrentResFromDict(databaseScore.proScores, result);
                    break;
                case Mode.Offline:
                    isResultFound = false;
                    return 0;
            }
            // Results under 1% count as not found. For example, 0.004 returns 0.004 with
            // isResultFound still false.
            if (percent >= 0.01f)
                isResultFound = true;
            return percent;
        }

        /// <summary>
        /// Sums all bucket counts and the counts of buckets at or below selfRes. Example: {5:2,
        /// 10:3, 20:5} with selfRes 10 gives 5 / 10 = 0.5. An empty table gives 0/0, which is NaN,
        /// and NaN fails the 0.01 test in GetResult.
        /// </summary>
        private static float GetCurrentResFromDict(Dictionary<int, int> dict, int selfRes)
        {
            int totalScores = 0;
            int totalLose = 0;
            foreach (KeyValuePair<int, int> pair in dict)
            {
                totalScores += pair.Value;
                // Uses <=, so a tie with a recorded score counts as beaten.
                if (pair.Key <= selfRes)
                    totalLose += pair.Value;
            }
            return ((float)totalLose) / totalScores;
        }

        /// <summary>
        /// Buckets under the arena node are keyed by the score as a string, and each value is the
        /// number of results at that score. oldValue &lt;= 0 means there is no earlier result to
        /// remove.
        /// </summary>
        public static void UploadNewResult(string arena, int newValue, int oldValue)
        {
            // Skips the upload when there is no database reference, when uploading is turned off
            // in settings, or when under one day has passed since lastUpLoadResultTime (stored as
            // ticks).
            if (DatabaseReports.reference == null || !GameSettings.Loaded.uploadBestScoreToServer || (DateTime.UtcNow - new DateTime(Io.Helpers.SaveSystem.Saver.GetCurrenetSave().lastUpLoadResultTime)).TotalDays < 1f)
                return;
            DatabaseReports.reference.Child("Scores151").Child(arena).RunTransaction(data =>
            {
                lock (transactionLock)
                {
                    // If the snapshot is empty, nothing is written and the upload time is not
                    // stamped, but the transaction still reports success.
                    if (data.Value != null)
                    {
                        // Removes the player's earlier best from its bucket before adding the new
                        // one, so each player counts once. The old bucket is only touched if it
                        // already exists.
                        if (oldValue > 0 && data.HasChild(oldValue.ToString()))
                        {
                            var oldData = data.Child(oldValue.ToString());
                            int value = int.Parse(oldData.Value.ToString());
                            oldData.Value = --value;
                        }
                        if (data.HasChild(newValue.ToString()))
                        {
                            var newData = data.Child(newValue.ToString());
                            int value = int.Parse(newData.Value.ToString());
                            newData.Value = ++value;
                        }
                        else
                            data.Child(newValue.ToString()).Value = 1;
                        // Stamped inside the handler, so it is saved only when buckets were
                        // actually changed.
                        Io.Helpers.SaveSystem.Saver.GetCurrenetSave().lastUpLoadResultTime = DateTime.UtcNow.Ticks;
                        Io.Helpers.SaveSystem.Saver.SaveSave(false);
                    }
                    return TransactionResult.Success(data);
                }
            });
        }

        /// <summary>
        /// Nothing is returned here: databaseScore is set directly when the cache is read, or later
        /// by the GetFromDatabase callback.
        /// </summary>
        public static void GetScores()
        {
            bool shouldGetFromServer = true;
            if ((DateTime.UtcNow - new DateTime(Io.Helpers.SaveSystem.Saver.GetCurrenetSave().lastLoadResultTime)).TotalDays < 1f)
            {
                // Removes an older cache file before reading the current one.
                if (File.Exists(Application.persistentDataPath + "/SavedResults14.json"))
                    File.Delete(Application.persistentDataPath + "/SavedResults14.json");
                if (File.Exists(Application.persistentDataPath + "/SavedResults151.json"))
                {
                    databaseScore = JsonUtility.FromJson<DatabaseScore>(File.ReadAllText(Application.persistentDataPath + "/SavedResults151.json"));
                    // A cache hit within the day skips the server completely. A missing cache file
                    // falls through to the server load.
                    shouldGetFromServer = false;
                }
            }
            if (shouldGetFromServer && DatabaseReports.reference != null)
            {
                // If Firebase is not ready yet, the load waits for OnReady.
                if (Ads.FirebaseController.Instance.IsReady)
                    GetFromDatabase();
                else
                    Ads.FirebaseController.Instance.OnReady += ExecuteGetFromDatabaseAsEvent;
            }
        }

        /// <summary>
        /// Unsubscribes itself after running, so the load happens only once per subscription.
        /// </summary>
        private static void ExecuteGetFromDatabaseAsEvent()
        {
            GetFromDatabase();
            Ads.FirebaseController.Instance.OnReady -= ExecuteGetFromDatabaseAsEvent;
        }

        private static void GetFromDatabase()
        {
            DatabaseReports.reference.Child("Scores151").GetValueAsync().ContinueWithOnMainThread(task =>
            {
                // Expects ClassicScores, SmashScores and ProScores children under Scores151. Each
                // one drops key "f" and null or empty values, then parses both keys and values
                // with int.Parse, which throws on any other non-numeric entry.
                var dict = (Dictionary<string, object>)task.Result.Value;
                var dictClassic = (Dictionary<string, object>)dict["ClassicScores"];
                var dictSmash = (Dictionary<string, object>)dict["SmashScores"];
                var dictPro = (Dictionary<string, object>)dict["ProScores"];
                databaseScore = new DatabaseScore()
                {
                    classicScores = dictClassic.Where(d => d.Key != "f" && d.Value != null && d.Value.ToString() != string.Empty).ToDictionary(v => int.Parse(v.Key), v => int.Parse(v.Value.ToString())),
                    smashScores = dictSmash.Where(d => d.Key != "f" && d.Value != null && d.Value.ToString() != string.Empty).ToDictionary(v => int.Parse(v.Key), v => int.Parse(v.Value.ToString())),
                    proScores = dictPro.Where(d => d.Key != "f" && d.Value != null && d.Value.ToString() != string.Empty).ToDictionary(v => int.Parse(v.Key), v => int.Parse(v.Value.ToString()))
                };
                // The continuation runs on the main thread. It writes the cache, then marks the
                // load time so GetScores reads the file for the next day.
                File.WriteAllText(Application.persistentDataPath + "/SavedResults151.json", JsonUtility.ToJson(databaseScore));
                Io.Helpers.SaveSystem.Saver.GetCurrenetSave().lastLoadResultTime = DateTime.UtcNow.Ticks;
            });
        }

        /// <summary>
        /// JsonUtility cannot serialize dictionaries, so each table is copied into a ScoreHolder
        /// array before writing and rebuilt after reading.
        /// </summary>
        [System.Serializable]
        public class DatabaseScore : ISerializationCallbackReceiver
        {
            [NonSerialized]
            public Dictionary<int, int> classicScores = new Dictionary<int, int>();
            [NonSerialized]
            public Dictionary<int, int> smashScores = new Dictionary<int, int>();
            [NonSerialized]
            public Dictionary<int, int> proScores = new Dictionary<int, int>();

            [SerializeField]
            ScoreHolder[] classicScoresArray = new ScoreHolder[0];
            [SerializeField]
            ScoreHolder[] smashScoresArray = new ScoreHolder[0];
            [SerializeField]
            ScoreHolder[] proScoresArray = new ScoreHolder[0];

            // save the dictionary to arrays
            public void OnBeforeSerialize()
            {
                classicScoresArray = CreateHolderFromDict(classicScores);
                smashScoresArray = CreateHolderFromDict(smashScores);
                proScoresArray = CreateHolderFromDict(proScores);
            }

            // load dictionary from arrays
            public void OnAfterDeserialize()
            {
                classicScores = CreateDictFromHolder(classicScoresArray);
                smashScores = CreateDictFromHolder(smashScoresArray);
                proScores = CreateDictFromHolder(proScoresArray);
                // The arrays are cleared after loading, because only the dictionaries are read
                // afterwards and OnBeforeSerialize rebuilds the arrays.
                classicScoresArray = null;
                smashScoresArray = null;
                proScoresArray = null;
            }

            private ScoreHolder[] CreateHolderFromDict(Dictionary<int, int> dict)
            {
                ScoreHolder[] scoreArray = new ScoreHolder[dict.Count];
                int i = 0;
                foreach (KeyValuePair<int, int> pair in dict)
                {
                    scoreArray[i] = new ScoreHolder()
                    {
                        level = pair.Key,
                        scores = pair.Value
                    };
                    i++;
                }
                return scoreArray;
            }

            /// <summary>
            /// When a level appears more than once, the first entry wins and later ones are
            /// ignored.
            /// </summary>
            private Dictionary<int, int> CreateDictFromHolder(ScoreHolder[] array)
            {
                Dictionary<int, int> dict = new Dictionary<int, int>(array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (!dict.ContainsKey(array[i].level))
                        dict.Add(array[i].level, array[i].scores);
                return dict;
            }

            [System.Serializable]
            class ScoreHolder
            {
                [SerializeField]
                public int level;
                [SerializeField]
                public int scores;
            }
        }
    }
}
