/*
 * Static entry point for loading, saving and cloud syncing the single current Save. The save loads
 * lazily on first request, either from the encrypted file at SavePath or as a new default, and is
 * then repaired and migrated. Writes are handed to ThreadSaver, which either queues them for its
 * background thread or does them at once. Until Init runs, ThreadSaver has no cloud service and
 * only the file is written. Saves arriving from the cloud are merged into the current one by
 * SaveConflictResolver.
 */
using System;
using System.IO;
using System.Linq;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.Encription;
using Io.Helpers.SaveSystem.CloudSave;
using Io.Helpers.SaveSystem.Data;
using Io.UI;
using UnityEngine;

namespace Io.Helpers.SaveSystem
{
    public class Saver
    {
        public static string SavePath = Application.persistentDataPath + "/Save.dat";

        private static Save currentSave;

        public static ICloudSave cloudSave;

        private static bool isInit;

        /// <summary>
        /// Runs once. Creates a persistent CloudSave object holding either the Android cloud
        /// service or a stub, chosen by GameSettings, and shares it with ThreadSaver. The Android
        /// event handler is subscribed in both cases.
        /// </summary>
        public static void Init()
        {
            if (isInit)
            {
                return;
            }

            GameObject cloudSaveObject = new GameObject("CloudSave");
            UnityEngine.Object.DontDestroyOnLoad(cloudSaveObject);
            AndroidCloudSave.OnGetNewSave += CloudSaveOnOnGetNewSave;
            if (GameSettings.Loaded.useCloudSave)
            {
                cloudSave = cloudSaveObject.AddComponent<AndroidCloudSave>();
            }
            else
            {
                cloudSave = cloudSaveObject.AddComponent<StubCloudSave>();
            }

            cloudSave.Init();
            ThreadSaver.InitCloudSave(cloudSave);

            isInit = true;
        }

        /// <summary>
        /// Merges a save received from the cloud. The local save is loaded first if needed, so the
        /// resolver always has both sides. Afterwards startLevel is pulled back to a bought level:
        /// for example, startLevel 30 with bought levels [10, 20] becomes 20. Then the main menu,
        /// if present, redraws its scores.
        /// </summary>
        private static void CloudSaveOnOnGetNewSave(Save loaded)
        {
            if (loaded == null)
            {
                return;
            }

            if (currentSave == null)
            {
                LoadSave();
            }

            currentSave = SaveConflictResolver.Resolve(currentSave, loaded);
         
            if (!currentSave.buyedStartLevel.Contains(currentSave.startLevel))
            {
                currentSave.startLevel = currentSave.buyedStartLevel.Count >= 1 ? currentSave.buyedStartLevel.Max() : 0;
            }

            if (currentSave.endGameSave == null)
            {
                currentSave.endGameSave = new EndGameSave();
            }

            var mainMenu = UnityEngine.Object.FindObjectOfType<MainMenu>();
            if (mainMenu != null)
            {
                mainMenu.DrawScores();
            }
        }

        /// <summary>
        /// Loads on the first call; later calls return the same instance, which callers edit in
        /// place before calling SaveSave.
        /// </summary>
        public static Save GetCurrenetSave()
        {
            if (currentSave == null)
            {
                LoadSave();
            }

            return currentSave;
        }

        /// <summary>
        /// Without forceToWrite this only signals the background writer. With it, the file write
        /// and cloud push happen on the calling thread.
        /// </summary>
        public static void SaveSave(bool forceToWrite = false)
        {
            ThreadSaver.SaveToFile(currentSave, forceToWrite);
        }

        /// <summary>
        /// Same as SaveSave(true).
        /// </summary>
        public static void HideGame()
        {
            ThreadSaver.SaveToFile(currentSave, true);
        }

        /// <summary>
        /// Stops the background writer and writes one last time on the calling thread.
        /// </summary>
        public static void CloseGame()
        {
            ThreadSaver.SaveAndStop(currentSave);
        }

        /// <summary>
        /// Every load ends with the same repairs. A missing endGameSave is recreated and a negative
        /// currentBuyLifeCost is zeroed. startLevel is pulled back to a bought level. noAds is
        /// synced both ways with the NoAds PlayerPrefs key, so once it is set in either place it
        /// stays set.
        /// </summary>
        private static void LoadSave()
        {
            if (!isInit)
            {
                Init();
            }

            if (File.Exists(SavePath))
            {
                LoadSaveFromFile();
            }
            else
            {
                CreateSave();
            }

            // Guards against a null result coming out of the file path.
            if (currentSave == null)
            {
                CreateSave();
            }

            if (currentSave.endGameSave == null)
            {
                currentSave.endGameSave = new EndGameSave();
            }

            if (currentSave.endGameSave.currentBuyLifeCost < 0)
            {
                currentSave.endGameSave.currentBuyLifeCost = 0;
            }

            if (!currentSave.buyedStartLevel.Contains(currentSave.startLevel))
            {
                currentSave.startLevel = currentSave.buyedStartLevel.Count >= 1 ? currentSave.buyedStartLevel.Max() : 0;
            }

            if (currentSave.noAds)
            {
                PlayerPrefs.SetInt("NoAds", 1);
            }

            if (PlayerPrefs.GetInt("NoAds", 0) == 1)
            {
                currentSave.noAds = true;
            }
        }

        /// <summary>
        /// Reads the whole file while holding ThreadSaver.writeLock. The background writer
        /// truncates and rewrites under the same lock, so it cannot change the file mid-read. The
        /// loop repeats until every byte arrives. A file over 2 GB, an early end or an empty file
        /// throws; the error is logged and the save is replaced with a new default.
        /// </summary>
        private static void LoadSaveFromFile()
        {
            byte[] data;
            lock (ThreadSaver.writeLock)
            {
                try
                {
                    using (var stream = new FileStream(SavePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite,
                    4096, FileOptions.None))
                    {
                        int position = 0;
                        long streamLength = stream.Length;
                        if (streamLength > Int32.MaxValue)
                            throw new IOException("FileTooLong2GB");
                        int length = (int)streamLength;
                        data = new byte[length];
                        while (length > 0)
                        {
                            int readLength = stream.Read(data, position, length);
                            if (readLength == 0)
                                throw new EndOfStreamException("ReadBeyondEOF");
                            position += readLength;
                            length -= readLength;
                        }


                    }
                    if (data.Length == 0)
                    {
                        throw new IOException("Save file is empty!");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(new IOException("Fail to read save file", e));
                    CreateSave();

                    return;
                }
            }

            try
            {
                // Decryption, parsing and migration share one catch. Any failure calls
                // WaitBeforeSaveData on the cloud service if one exists, logs the raw bytes as
                // Base64, and starts a new default save.
                var decodedData = Encriptor.Decrypt(data, System.Text.Encoding.UTF8.GetBytes("<SAVE_KEY_16CHR>"));
                currentSave = JsonUtility.FromJson<Save>(System.Text.Encoding.UTF8.GetString(decodedData));

                SaveMigration.CheckForMigration(currentSave);
            }
            catch (Exception e)
            {
                if (cloudSave != null)
                {
                    cloudSave.WaitBeforeSaveData();
                }

                Debug.LogException(new IOException("Fild to deserialize save. (" + Convert.ToBase64String(data) + ")", e));
                CreateSave();
            }
        }

        /// <summary>
        /// Builds a default save in memory only; nothing is written until a later SaveSave call, as
        /// Reset does. Setting Stars through the property counts the starting money as earned: with
        /// moneyOnStart 100, totalEarnStar also becomes 100. Rent and pack offers wait one day, and
        /// the last upload time is set one day back.
        /// </summary>
        private static void CreateSave()
        {
            currentSave = new Save()
            {
                version = Application.version,
                startGame = DateTime.UtcNow.Ticks,
                showNextRent = DateTime.UtcNow.AddDays(1).Ticks,
                nextShowPack = DateTime.UtcNow.AddDays(1).Ticks,
                lastUpLoadResultTime = DateTime.UtcNow.AddDays(-1).Ticks,
                Stars = Assets.Scripts.Helpers.GameSettings.Loaded.moneyOnStart,
                rateTimeOut = -Assets.Scripts.Helpers.GameSettings.Loaded.rateSettings.initialCount,
                interestialTimeOut = 0,
                interestialScoreOut = 0,
                lastSocialRewardShow = 0,
                nextBonusGameTime = Io.Ads.RealDateTime.Now.AddMinutes(Assets.Scripts.Helpers.GameSettings.Loaded.CalculateNextMiniGame(0)).Ticks,
                bonusGamePlayerCount = 1,
                kingTrophy = new KingAdditionalTrophy(),
                smashTrophy = new SmashAdditionalTrophy(),
                tutorialNeed = true
            };

            currentSave.id = Guid.NewGuid().ToString();
        }

        public static void Reset()
        {
            CreateSave();
            SaveSave(true);
        }

        /// <summary>
        /// A key that was never set reads as true.
        /// </summary>
        public static bool GetPrefsBool(string key)
        {
            return PlayerPrefs.GetInt(key, 1) == 1 ? true : false;
        }

        public static void SetPrefsBool(string key, bool b)
        {
            PlayerPrefs.SetInt(key, b ? 1 : 0);
        }
    }
}
