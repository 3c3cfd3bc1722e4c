/*
 * Holds one player's whole persistent state as a Unity-serializable object and keeps the star
 * balance masked in memory. The real star count is stars minus a random delta, and neither of
 * those two fields goes to JSON. Only savedStats is written: OnBeforeSerialize fills it, and
 * OnAfterDeserialize turns it back into a freshly masked value, so the two callbacks must stay
 * paired. The Trophy and Stars setters also keep bestTrophy and totalEarnStar up to date. The rent
 * and level-loss helpers expire or grow their data when they are read. A binder class at the end
 * maps serialized type names onto the running assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;


namespace Io.Helpers.SaveSystem.Data
{
    [System.Serializable]
    public class Save : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Sets the defaults for a new save. The empty GUID is both the current character and the
        /// first opened one. lostTimes starts with 20 slots. nextShowPack at long.MaxValue keeps
        /// packs from showing until a later time is stored.
        /// </summary>
        public Save()
        {
            version = string.Empty;
            currentCharacter = Guid.Empty.ToString();

            openedCharacters = new List<string>
            {
                Guid.Empty.ToString(),
                "6542b236-f3c5-463d-9f9e-23033f8bd9d2",//Eye
                "4bf56b96-f30f-4ba3-8c9b-c985542d1704"//bday
            };

            hideChar = new List<string>
            {
                "db77e9a3-a717-4d22-8962-71e26269aba1"//rabbit
            };

            starsModificator = 1;
            buyedStartLevel = new List<int>();

            endGameSave = new EndGameSave();
            enemies = new Enemies();
            kingTrophy = new KingAdditionalTrophy();
            smashTrophy = new SmashAdditionalTrophy();
            openPacks = new List<string>();
            buyedPacks = new List<string>();
            lastShownPacks = new List<string>();
            nextShowPack = long.MaxValue;
            currentDelay = -1;
            delayInGameOverToShowDailyInMenu = 5;
            boostLevel = 1;
            buyedBoost = new List<int>();
            lostTimes = new int[20];
        }

        [UnityEngine.SerializeField]
        public string cloudId;
        [UnityEngine.SerializeField]
        public bool isLogIn;  //0
        [UnityEngine.SerializeField]
        public bool developer;  //0
        [UnityEngine.SerializeField]
        public string version;
        [UnityEngine.SerializeField]
        public string id;
        [SerializeField, DateTimeTicks] public long lastGameSettingsUpdate;  //0
        [SerializeField, DateTimeTicks] public long startGame;
        /// <summary>
        /// Masked balance: the real count is stars minus delta. Neither field is serialized, so
        /// savedStats carries the value to JSON.
        /// </summary>
        private int stars;
        [SerializeField]
        public int classicBestScore; //0
        public int classicOldBestScore;//0
        [SerializeField]
        public int smashBestScore;   //0
        public int smashOldBestScore;//0
        [SerializeField]
        public int proBestScore;     //0
        public int proOldBestScore;  //0
        [SerializeField]
        public int kingBestScore;    //0
        [SerializeField]
        public int offlineBestScore; //0
        [SerializeField]
        public int bestTrophy;      //0
        /// <summary>
        /// Plain star count as written to JSON. It only matters between OnBeforeSerialize and
        /// OnAfterDeserialize and is zeroed after loading.
        /// </summary>
        [SerializeField]
        private int savedStats;
        /// <summary>
        /// Random offset that hides the real balance in stars.
        /// </summary>
        private int delta;
        [SerializeField]
        public string currentCharacter;
        [SerializeField]
        public List<string> openedCharacters;
        [SerializeField]
        public bool isNeedToShowBestChar;
        [SerializeField]
        [DateTimeTicks]
        public long bestCharNextTime;
        [SerializeField]
        public int bestCharViewTime;
        [SerializeField]
        public List<string> hideChar; //old char hide on intestetial
        [SerializeField]
        public int starsModificator;
        [SerializeField]
        public int startLevel;  ////per 10 level
        [SerializeField]
        public List<int> buyedStartLevel;  ////per 10 level
        [SerializeField]
        public bool rate;  //0
        [SerializeField]
        public int rateTimeOut;
        [SerializeField]
        public int interestialTimeOut;  //0
        [SerializeField]
        public int interestialScoreOut;  //0
        [SerializeField]
        public int lastSocialRewardShow;

        [SerializeField, DateTimeTicks]
        public long lastSocialInviteActiveTime;
        [SerializeField, DateTimeTicks]
        public long lastSocialShareActiveTime;

        [SerializeField, DateTimeTicks]
        public long lastLoadResultTime;
        [SerializeField, DateTimeTicks]
        public long lastUpLoadResultTime;
        [SerializeField]
        public bool noAds;  //false
        [SerializeField]
        public bool noTimer;  //false
        [SerializeField]
        public bool premium;  //0
        [SerializeField]
        public float spendMoney;  //0f
        [SerializeField]
        public int noVisitShop;
        [SerializeField]
        public EndGameSave endGameSave;
        [SerializeField]
        public Enemies enemies;
        [SerializeField]
        public int trophy;  //0
        [SerializeField]
        public int currentArena;  //0
        [SerializeField]
        public int maxCurrentArena;  //0
        [SerializeField, DateTimeTicks]
        public long lastLoadPriceTime;
        [SerializeField, DateTimeTicks]
        public long lastLoadCostTime;
        [SerializeField]
        public int teamHintsShown; //0
        [SerializeField, DateTimeTicks]
        public long lastLoadPackageTime;
        [SerializeField]
        public KingAdditionalTrophy kingTrophy;
        [SerializeField]
        public SmashAdditionalTrophy smashTrophy;
        [SerializeField]
        public bool isRentCharacterExist;
        [SerializeField, DateTimeTicks] public long showNextRent;
        [SerializeField, DateTimeTicks] public long lastShowRentHelper;
        [SerializeField]
        public int rentShowTime;
        [SerializeField]
        public RentCharacter rentCharacter;
        [SerializeField]
        public List<string> openPacks;
        [SerializeField]
        public List<string> buyedPacks;
        [SerializeField]
        public List<string> lastShownPacks;
        [SerializeField, DateTimeTicks] public long nextShowPack;
        [SerializeField]
        public int currentDelay;
        [SerializeField, DateTimeTicks] public long nextBonusGameTime;
        [SerializeField]
        public int bonusGamePlayerCount;
        [SerializeField]
        public int totalEarnStar;
        [SerializeField]
        public int duelKills;
        [SerializeField]
        public int duelDeaths;
        [SerializeField]
        public int duelChipps;
        public Io.DailyRewards.Data.DailyReward[] rewards;
        public int delayInGameOverToShowDailyInMenu;
        [DateTimeTicks]
        public long lastInGameTimeDaily;
        public int boostLevel;
        public List<int> buyedBoost;
        public int[] lostTimes;
        public bool miniGameWasPush = false;
        public bool tutorialNeed = false;
        public int daylyCicle = 0;
        /// <summary>
        /// A value that reaches or passes bestTrophy raises it and reports the best to the
        /// leaderboard. An equal value reports again; a lower value changes only trophy.
        /// </summary>
        public int Trophy
        {
            get
            {
                return trophy;
            }
            set
            {
                trophy = value;
                if (trophy >= bestTrophy)
                {
                    bestTrophy = trophy;
                    SocialExtentions.LeaderBoard.ReportTrophyMain(bestTrophy);
                }
            }
        }

        /// <summary>
        /// Reads and writes the unmasked balance. Example with delta 300: stars 800 reads as 500,
        /// and setting 650 adds 150 to totalEarnStar and stores 950.
        /// </summary>
        public int Stars
        {
            get
            {
                return stars - delta;
            }
            set
            {
                // Only a rise of the total adds to totalEarnStar, so spending adds nothing.
                if (value > Stars)
                {
                    totalEarnStar += value - Stars;
                }

                stars = value + delta;
            }
        }
        /// <summary>
        /// Negative amounts are ignored, so this can never add stars. The balance is not floored,
        /// so removing more than is held leaves Stars negative.
        /// </summary>
        public void RemoveStars(int value)
        {
            if (value < 0)
                return;

            Stars -= value;
        }
        /// <summary>
        /// Unity calls this before writing, for example from JsonUtility.ToJson. Copying Stars into
        /// savedStats is the only way the balance reaches the file. enemies gets its pre-save
        /// cleanup here too.
        /// </summary>
        public void OnBeforeSerialize()
        {
            savedStats = Stars;
            enemies.CleanUpBeforeSave();
        }

        /// <summary>
        /// Rebuilds the mask after loading: stars becomes savedStats minus the delta held before
        /// the call plus a new random delta, and rand cancels out. Example with delta 0, savedStats
        /// 500, rand 37 and new delta -200: temp is 537, stars is 300, and Stars reads 500.
        /// </summary>
        public void OnAfterDeserialize()
        {
            var rand = UnityEngine.Random.Range(-10000, 10000);
            var temp = savedStats - delta + rand;

            delta = UnityEngine.Random.Range(-10000, 10000);
            stars = temp - rand + delta;

            // Zeroed so the plain count does not stay in memory; the next OnBeforeSerialize
            // refills it.
            savedStats = 0;
            enemies.Collect();
        }
        /// <summary>
        /// Returns true while a rental exists and its endRentTime, read as DateTime ticks against
        /// UTC now, has not passed. An expired rental is cleared as a side effect, so calling this
        /// can change the save.
        /// </summary>
        public bool CheckRent()
        {
            if (!isRentCharacterExist || rentCharacter == null)
            {
                return false;
            }
            if (DateTime.UtcNow > new DateTime(rentCharacter.endRentTime))
            {
                rentCharacter = null;
                isRentCharacterExist = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same expiry rule as CheckRent, but returns the rental itself, or null.
        /// </summary>
        public RentCharacter GetRentChar()
        {
            if (!isRentCharacterExist || rentCharacter == null)
            {
                return null;
            }
            if (DateTime.UtcNow > new DateTime(rentCharacter.endRentTime))
            {
                rentCharacter = null;
                isRentCharacterExist = false;
                return null;
            }
            return rentCharacter;
        }

        /// <summary>
        /// Adds one loss for the level and returns the new count. If the array is too short, it is
        /// replaced by one with level + 1 slots and the old counts are copied. Example: 20 slots
        /// and level 25 gives 26 slots, and slot 25 goes from 0 to 1. A negative level throws.
        /// </summary>
        public void IncreaseLostTime(int level, out int currentCount)
        {
            if (lostTimes.Length <= level + 1)
            {
                var tempArr = new int[level + 1];
                for (int i = 0; i < lostTimes.Length; i++)
                {
                    tempArr[i] = lostTimes[i];
                }
                lostTimes = tempArr;
            }
            currentCount = ++lostTimes[level];
        }
        /// <summary>
        /// Levels past the end of the array read as 0 instead of throwing.
        /// </summary>
        public int GetCurrentLostTime(int level)
        {
            if (lostTimes.Length <= level)
            {
                return 0;
            }
            return lostTimes[level];
        }

        /// <summary>
        /// Writes to a level past the end are dropped, whereas IncreaseLostTime grows the array
        /// instead.
        /// </summary>
        public void SetCurrentLostTime(int level, int value)
        {
            if (lostTimes.Length <= level)
            {
                return;
            }
            lostTimes[level] = value;
        }

    }



    /// <summary>
    /// Resolves any serialized type name against the executing assembly and ignores the assembly
    /// name stored with the data. Returns null if either name is empty.
    /// </summary>
    public sealed class VersionDeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
            {
                assemblyName = Assembly.GetExecutingAssembly().FullName;

                return Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            }
            return null;
        }  
    }
}
