/*
 * Runs when real time is found. It creates rewards if the save has none, turns each pending
 * character reward into that day's coins once the character is owned, and starts a new cycle with
 * fresh rewards when all are received. Only in the "Main" scene with a negative delay does it show
 * the panel and return true.
 */
using Io.DailyRewards.Data;
using Io.Helpers.SaveSystem;
using UnityEngine.SceneManagement;

namespace Io.DailyRewards
{
	public static class DaylyRewardsController
	{
		public static bool OnRealTimeWasFound()
		{
			var save = Saver.GetCurrenetSave();
			// Only null counts here, not an empty array; after generating it returns false at
			// once, so the panel is not shown.
			if (save.rewards == null)
			{
				DailyRewardGenerator.GenereteRewards(save);
				return false;
			}

			var isFound = false;
			
			for (int i = 0; i < save.rewards.Length; i++)
			{
				var reward = save.rewards[i];
				if (!reward.recived)
				{
					isFound = true;
					if (reward.type == DailyRewardType.Character && save.openedCharacters.Contains(reward.revard))
					{
						reward.type = DailyRewardType.Coins;
						// Day numbers start at 1, so index i is day i + 1.
						reward.revard  = DailyRewardGenerator.GetCoinsForDay(i + 1);
					}
				}
			}
			
			if (!isFound)
			{
				save.daylyCicle++;
				DailyRewardGenerator.GenereteRewards(save);
			}
			if (Saver.GetCurrenetSave().delayInGameOverToShowDailyInMenu < 0)
			{
				if (SceneManager.GetActiveScene().name == "Main")
				{
					DailyRewardPanel.CurrentPanel.Show(true);
					return true;
				}
			}

			return false;
		}
	}
}
