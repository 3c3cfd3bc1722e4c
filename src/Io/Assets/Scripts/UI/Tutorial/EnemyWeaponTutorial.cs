/*
 * Kills a player that is not immortal when its collider, or a parent of it, touches this weapon,
 * playing the end-game sound first.
 */
using Io.Player;
using Io.Sounds;
using UnityEngine;

namespace Io.Assets.Scripts.UI.Tutorial
{
	public class EnemyWeaponTutorial : MonoBehaviour
	{
		/// <summary>
		/// Cleared by EnemyTutorial when its enemy dies.
		/// </summary>
		public bool doDestroy = true;

		protected void OnTriggerEnter2D(Collider2D other)
		{
			if (doDestroy)
			{
				BasePlayer player = other.GetComponentInParent<BasePlayer>();
				if (player != null && !player.IsImmortal)
				{
					SoundManager.Play(SoundType.OnEndGameOpen);
					player.DoKill(true);
				}
			}
		}
	}
}
