/*
 * Holds balance values and feature switches as one JSON-serializable object and keeps a single
 * shared copy in a static field. Load fills that copy from an encrypted file in persistent data,
 * or from the field defaults when there is no file, then lets DecideAboutParticles switch
 * particles off by API level. When the save's last update tick is at least a day old, a fresh copy
 * is requested from DatabaseReports. On the main thread that copy replaces the shared one,
 * refreshes game speeds and is written back encrypted. Instance methods turn the values into
 * respawn waits and prices, bonus-game delays and install-button data.
 */
using Firebase.Extensions;
using Io.Assets.Scripts.Helpers;
using Io.Helpers;
using Io.Helpers.Encription;
using Io.Helpers.SaveSystem;
using Io.Player;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Io.Assets.Scripts.Helpers
{
    public class GameSettings
    {
        [Serializable]
        public class PushSettings
        {
            public bool usePush = true;
            public int totalCount = 3;
            public int minDaysDelay = 1;
            public int maxDaysDelay = 3;
        }

        /// <summary>
        /// Inputs to CalculateRespawnTime: times share the unit of the lifeTime passed there, and
        /// each Koef multiplies lifeTime or the cap into a wait or a coin price.
        /// </summary>
        [Serializable]
        public class RespawnSettings
        {
            public int minRespawnTime = 50;
            public int maxRespawnTime = 90;

            /// <summary>
            /// Activity threshold: stars below lifeTime times this ratio send CalculateRespawnTime
            /// into the low-activity branch, which uses the two unactive factors below instead of
            /// the respawn ones.
            /// </summary>
            public float unactivePlayertimeStarsKoef = 0.2f;
            public float unactivePlayerMoneyKoef = 0.3f;
            public float unactivePlayerTimeKoef = 0.3f;
            public float respawnMoneyKoef = 0.5f;
            public float respawnTimeKoef = 0.75f;
        }

        [Serializable]
        public class FacebookSetting
        {
            public string applink = "http://onelink.to/3va45b";
            public string image = "https://firebasestorage.googleapis.com/v0/b/pixel-sword-fish-io.appspot.com/o/Swordfish%20share.jpg?alt=media&token=YOUR_STORAGE_TOKEN";
            public string tweet = "Evolve and dominate! Have lot of Fun and play with friends! #PixelSwordFish #SwordFish";
            public string likeUrl = "https://www.facebook.com/zenranex/?fref=ts";
            public string likeId = "fb://profile/782416391799760";
        }
        [Serializable]
        public class RewardAction
        {
            public float percent;
            public int constCoins;
        }
        [Serializable]
        public class RaitUsSettings
        {
            public int initialCount = 20;
            public int laterCount = 40;
            public int timeOut = 10;
            public string url = "market://details?id=com.zenranex.pixelswordfishio";
        }

        public int moneyOnStart = 100;

        public int maxNoseLenght = 30;
        public int minLivingTime = 120;
        public int maxLivingTime = 600;

        public float changeBodyChange = 0.25f;
        public string developerUrl = "market://search?q=pub:ZENRANEX+Capital+LTD";

        public float strongerEnemy = 0.5f;
        public bool usePing = true;
        public float enemySpawnChance = 0.1f;


        public int rewardForKillTop = 6;
        /// <summary>
        /// InternalLoad swaps in its own fallback table when a copy read from the file has this
        /// array or rewardForKillToLevel null or empty.
        /// </summary>
        public int[] rewardForKillToWeapons = new int[] { 2,2,3,3,4,4,4,4, 5,5,5,5, 6 };

        public int[] rewardForKillToLevel = new int[] { 0,    1,   2,   3,3,  4,4,   5,5,   6,6,  7 };

        public int rewardBubble = 1;
        public int rewardForRevenge = 1;

        public float kdAddForKill = 0.1f;
        public float kdAddForDeath = 0.4f;


        public int redirectToStoreAfter = 20;
        public int trophyToReturnKing = 50;
        public int trophyToReturn = 50;
        public int showInterestialAfterNGame = 5;
        public int showInterestialAfterNScore = 15;
        public string[] disabledCharacters = new[] { "46", "5", "6", "12", "250", "35", "45", "47" };
        public string[] duelCharacters = new[] { "0", "1", "7", "44", "77", "74", "66", "82", "27", "60" };
        public int duelSpinCost = 50;
        public int[] bonusGameDelays = new int[] { 5, 10, 20, 60, 180 };

        public int classicPlayerSpeed = 70;
        public int classicBotSpeed = 70;

        public int proPlayerSpeed = 99;
        public int proBotSpeed = 99;

        public int bubbleSpeed = 115;
        public int bubbleZoom = 12;

        public PushSettings pushSettings = new PushSettings();
        public RespawnSettings respawnSettings = new RespawnSettings();
        public FacebookSetting facebookSettings = new FacebookSetting();
        public RaitUsSettings rateSettings = new RaitUsSettings();

        public bool useParticles = true;
        public int minParticlesVersion = 18;

        public bool useStarsDec = true;
        public bool useCloudSave = true;
        public bool uploadBestScoreToServer = true;

        public bool useAppsFlyer = true;
        public bool useApplovin = true;

        public InstallCharSettings[] installCharSettingses = new InstallCharSettings[0];


        public RewardAction videoReward = new RewardAction() { percent = 1.8f, constCoins = 60 };
        public RewardAction inviteReward = new RewardAction() { percent = 3, constCoins = 60 };
        public RewardAction shareReward = new RewardAction() { percent = 2.5f, constCoins = 80 };

        public int showSocialReverdInsteadOfVideEach = 3;

        /// <summary>
        /// Raised by InternalLoad once the file or default copy is set, before IsLoaded turns true
        /// and before any server copy arrives; the empty starting handler lets Invoke run with no
        /// subscribers.
        /// </summary>
        public static event Action OnLoadSucsess = () => { };

        public static bool IsLoaded = false;
        [Serializable]
        public class InstallCharSettings
        {
            public string id;
            public string spriteName;
            public string gameId;
            public string gameUrl;
            public Sprite realSprite;
        }

        /// <summary>
        /// Null until Load runs; a server copy replaces the whole object, so code that kept the
        /// earlier reference goes on reading the earlier values.
        /// </summary>
        static GameSettings loaded;

        public static GameSettings Loaded
        {
            get
            {
                if (loaded == null)
                {
                    Load();
                }
                return loaded;
            }
        }

        /// <summary>
        /// Forces particles on for the one device whose identifier hash equals a fixed value.
        /// Elsewhere it turns them off on the shared copy when the Android API level is under
        /// minParticlesVersion, and otherwise leaves the loaded flag as it is.
        /// </summary>
        static void DecideAboutParticles(GameSettings settings)
        {
            if (Encriptor.Md5Sum(SystemInfo.deviceUniqueIdentifier) == "d02cabb320af30e9c612701de02d029b")
            {
                loaded.useParticles = true;
                return;
            }
            int api = getSDKInt();
            if (api < loaded.minParticlesVersion)
            {
                loaded.useParticles = false;
            }
        }

        /// <summary>
        /// Returns the wait before respawn and sets buyLifePrice to the coin cost of skipping it,
        /// both scaled from lifeTime. A save with noTimer, or a life shorter than minRespawnTime,
        /// gives zero for both; a non-positive minRespawnTime or maxRespawnTime turns that floor or
        /// cap off.
        /// </summary>
        public float CalculateRespawnTime(float lifeTime, int stars, out int buyLifePrice)
        {
            if (Saver.GetCurrenetSave().noTimer)
            {
                buyLifePrice = 0;
                return 0;
            }
            buyLifePrice = 0;
            if (lifeTime < respawnSettings.minRespawnTime && respawnSettings.minRespawnTime > 0)
            {
                return 0;
            }
            // Low-activity branch, with defaults: lifeTime 200 and stars 10 gives 10 < 40, so
            // price ceil(60) = 60 and wait 60; that exceeds the cap 90 × 0.3 = 27, so the wait
            // becomes 27 and the price ceil(27 × 0.3) = ceil(8.1) = 9.
            if (stars < lifeTime * respawnSettings.unactivePlayertimeStarsKoef)
            {
                buyLifePrice = Mathf.CeilToInt(lifeTime * respawnSettings.unactivePlayerMoneyKoef);
                var result = lifeTime * respawnSettings.unactivePlayerTimeKoef;
                if (result > respawnSettings.maxRespawnTime * respawnSettings.unactivePlayerTimeKoef && respawnSettings.maxRespawnTime > 0)
                {
                    buyLifePrice = Mathf.CeilToInt((respawnSettings.maxRespawnTime * respawnSettings.unactivePlayerTimeKoef) * respawnSettings.unactivePlayerMoneyKoef);
                    return respawnSettings.maxRespawnTime * respawnSettings.unactivePlayerTimeKoef;
                }
                return result;
            }
            // Normal branch, with defaults and stars 50: lifeTime 100 gives wait 75 and price 50;
            // lifeTime 200 gives 150, over maxRespawnTime, so the wait is 90 and the price
            // ceil(45) = 45.
            buyLifePrice = Mathf.CeilToInt(lifeTime * respawnSettings.respawnMoneyKoef);
            var resultT = lifeTime * respawnSettings.respawnTimeKoef;
            if (resultT > respawnSettings.maxRespawnTime && respawnSettings.maxRespawnTime > 0)
            {
                buyLifePrice = Mathf.CeilToInt(respawnSettings.maxRespawnTime * respawnSettings.respawnMoneyKoef);
                return respawnSettings.maxRespawnTime;
            }
            return resultT;
        }

        /// <summary>
        /// Maps a step index to a delay from bonusGameDelays: an index past the end repeats the
        /// last entry, and an empty table or a non-positive entry yields 4320. With defaults, index
        /// 2 gives 20 and index 9 gives 180.
        /// </summary>
        public int CalculateNextMiniGame(int currentDelay)
        {
            if (currentDelay >= bonusGameDelays.Length)
            {
                if (bonusGameDelays.Length == 0)
                {
                    return 4320;
                }
                var lastValue = bonusGameDelays[bonusGameDelays.Length - 1];
                if (lastValue <= 0)
                {
                    lastValue = 4320;
                }
                return lastValue;
            }
            else
            {
                var value = bonusGameDelays[currentDelay];
                if (value <= 0)
                {
                    value = 4320;
                }
                return value;
            }
        }

        /// <summary>
        /// Takes the first override whose id equals the character's internalId and loads its sprite
        /// by name once, caching it on that array element. If that sprite cannot be loaded, the
        /// override is skipped and a new object built from the character's own install fields is
        /// returned. The load is then tried again on the next call.
        /// </summary>
        public InstallCharSettings GetFor(CharacterDatabase.Character character)
        {
            if (installCharSettingses != null)
            {
                InstallCharSettings installChar = null;
                foreach (var charSettings in installCharSettingses)
                {
                    if (charSettings.id == character.internalId)
                    {
                        installChar = charSettings;
                        break;
                    }
                }

                if (installChar != null)
                {
                    if (installChar.realSprite == null)
                    {
                        installChar.realSprite = CharacterDatabase.Database.LoadInstallButton(installChar.spriteName);
                    }
                    if (installChar.realSprite != null)
                    {
                        return installChar;
                    }
                }
            }
            return new InstallCharSettings()
            {
                gameId = character.installAndroidGame,
                gameUrl = character.installAndroidUrl,
                realSprite = character.installImageAndroid,
                id = character.internalId,
                spriteName = character.installImageAndroid.name
            };
        }

        /// <summary>
        /// InternalLoad does nothing once a copy exists, but the particle check below still runs on
        /// every call.
        /// </summary>
        public static void Load()
        {
            InternalLoad();
            DecideAboutParticles(loaded);
        }

        static void InternalLoad()
        {
            if (loaded == null)
            {
                if (File.Exists(Application.persistentDataPath + "/GameSettings"))
                {
                    // The file holds UTF-8 JSON encrypted by Encriptor under a fixed key; the
                    // server callback writes with the same key and encoding, so both must change
                    // together.
                    loaded = JsonUtility.FromJson<GameSettings>(Encoding.UTF8.GetString(Encriptor.Decrypt(File.ReadAllBytes(Application.persistentDataPath + "/GameSettings"), Encoding.UTF8.GetBytes("YOUR_KEY_16CHARS"))));
                    if (loaded.rewardForKillToWeapons == null || loaded.rewardForKillToWeapons.Length == 0)
                    {
                        loaded.rewardForKillToWeapons = new int[] { 1, 1, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5 };
                    }
                    if (loaded.rewardForKillToLevel == null || loaded.rewardForKillToLevel.Length == 0)
                    {
                        loaded.rewardForKillToLevel = new int[] { 0, 1, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7 };
                    }

                }
                else
                {
                    loaded = new GameSettings();
                }
                OnLoadSucsess.Invoke();
                IsLoaded = true;

                // lastGameSettingsUpdate holds DateTime ticks and only advances after a server
                // copy is saved, so until one arrives each run of this block asks again.
                var curDate = DateTime.Now;
                var difference = curDate - new DateTime(Saver.GetCurrenetSave().lastGameSettingsUpdate);
                if (difference.TotalDays >= 1)
                {
                    var task = DatabaseReports.GetGameSettings();

                    // Runs through ContinueWithOnMainThread so GameManager and file access happen
                    // on Unity's main thread. A null result leaves the current copy and the
                    // timestamp untouched.
                    Action<Task<GameSettings>> loadingAction = (result) =>
                    {
                        if (result.IsCompleted)
                        {
                            if (result.Result == null)
                            {
                                return;
                            }
                            // The server copy replaces the shared object outright, so the particle
                            // check runs again on it and speeds are refreshed before it is written
                            // to disk.
                            loaded = result.Result;
                            DecideAboutParticles(loaded);
                            GameManager.Instance.UpdateSpeeds();
                            File.WriteAllBytes(Application.persistentDataPath + "/GameSettings", Encriptor.Encrypt(Encoding.UTF8.GetBytes(JsonUtility.ToJson(loaded)), Encoding.UTF8.GetBytes("YOUR_KEY_16CHARS")));
                            var currentSave = Saver.GetCurrenetSave();
                            currentSave.lastGameSettingsUpdate = DateTime.Now.Ticks;
                            Saver.SaveSave(false);
                        }
                    };

                    if (task == null)
                    {
                        DatabaseReports.OnReady += () =>
                        {
                            task = DatabaseReports.GetGameSettings();
                            task.ContinueWithOnMainThread(loadingAction);
                        };
                    }
                    else
                    {
                        task.ContinueWithOnMainThread(loadingAction);
                    }
                }
            }
        }

        static int getSDKInt()
        {
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
                return version.GetStatic<int>("SDK_INT");
        }
    }
}
