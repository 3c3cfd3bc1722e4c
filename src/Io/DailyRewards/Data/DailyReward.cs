/*
 * One day's saved reward: its kind, the coin amount or character id as text, and whether it was
 * received.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Io.DailyRewards.Data
{
	
	[Serializable]
	public class DailyReward
	{
		public DailyRewardType type;
		[FormerlySerializedAs("revard")] [SerializeField] public string revard;
		public bool recived;
	}
	
}
