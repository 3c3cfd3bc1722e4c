/*
 * Builds the thirty-day reward table stored in a save. Every third day tries to give a character
 * found through CharacterDatabase, and falls back to coins when that day has no character or the
 * player already owns it; every other day gives a fixed coin amount. GenereteRewards replaces
 * save.rewards with the finished array. Coin amounts and character ids share the string field
 * revard.
 */
using System.Collections.Generic;
using Io.DailyRewards.Data;
using Io.Helpers.SaveSystem.Data;
using Io.Player;

namespace Io.DailyRewards
{
    public class DailyRewardGenerator 
    {
        /// <summary>
        /// Keys are the day numbers 3, 6, … 30; each value is a key into
        /// CharacterDatabase.Database.internalIdToChar, not a character id.
        /// </summary>
        private static readonly Dictionary<int, string> chars = new Dictionary<int, string>()
        {
            {3,"67"},
            {6,"64"},
            {9,"66"},
            {12,"72"},
            {15,"27"},
            {18,"84"},
            {21,"56"},
            {24,"22"},
            {27,"57"},
            {30,"51"},
        };
      
        /// <summary>
        /// Coin amount for each day 1 to 30; any other day has no entry, so GetCoinsForDay throws
        /// KeyNotFoundException for it.
        /// </summary>
        private static readonly Dictionary<int,int> coins = new Dictionary<int, int>()
        {
            {1,300},
            {2,1500},{3,1500},
            {4,2000},{5,2500},{6,2500},
            {7,3000},{8,3000},{9,3000},
            {10,3500},{11,3500},{12,3500},
            {13,4000},{14,4000},{15,4000},
            {16,4500},{17,4500},{18,4500},
            {19,5000},{20,5000},{21,5000},
            {22,5500},{23,5500},{24,5500},
            {25,6000},{26,6000},{27,6000},
            {28,6500},{29,6500},{30,6500},
        };

        public static void GenereteRewards(Save save)
        {
            // Runs before any GetCharForDay call in the loop below.
            CharacterDatabase.CreateLevelToChar();
            var rewards = new DailyReward[30];
            for (int i = 1; i <= 30; i++)
            {
                // Example: day 9 is in chars, so it gives a character unless already owned; day 10
                // gives 3500 coins.
                if (i % 3 == 0)
                {
                    var characterId = GetCharForDay(i, save);
                    if (characterId != null)
                    {
                        rewards[i - 1] = new DailyReward()
                        {
                            type = DailyRewardType.Character,
                            revard = characterId
                        };
                       
                    }
                    else
                    {
                        rewards[i - 1] = new DailyReward()
                        {
                            type = DailyRewardType.Coins,
                            revard = GetCoinsForDay(i)
                        };
                    }
                }
                else
                {
                    rewards[i - 1] = new DailyReward()
                    {
                        type = DailyRewardType.Coins,
                        revard = GetCoinsForDay(i)
                    }
                      ;
                }
            }

            save.rewards = rewards;
        }

        public static string GetCharForDay(int day, Save save)
        {
            if (chars.ContainsKey(day))
            {
                var id = chars[day];
                // The indexer throws if the id has no entry in internalIdToChar.
                var character = CharacterDatabase.Database.internalIdToChar[id];
                if ( save.openedCharacters.Contains(character.id))
                {
                    // Null tells GenereteRewards to give that day's coins instead.
                    return null;
                }
                return character.id;
            }

            return null;
        }


        public static string GetCoinsForDay(int day)
        {
            // Stored as text because revard also carries character ids.
            return coins[day].ToString();
        }
    }
}
