/*
 * Shows the rented character and the remaining rent time in a single cached banner. CreateBanner
 * builds it from a prefab under the given parent at a position that depends on the arena mode.
 * Show reads the rent from the save, hides the banner if there is none or it has expired, and
 * otherwise builds the character cell. Update counts down every frame; when the time runs out it
 * drops the cell, hides itself, brings back the mini game banner and restores the local player's
 * own character.
 */
using System;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Location.Arenas;
using UnityEngine;
using UnityEngine.UI;

namespace Io.UI.Rent
{
	public class RentBanner : MonoBehaviour
	{
		private const string rentBannerPath = "UIPrefabs/Rent/RentBanner";

		[SerializeField]
		private NewCharacterCell characterCell;

		[SerializeField]
		private Text timer;

		private RentCharacter rentChar;

		private bool isCharacterInitialized;

		private static RentBanner existingRentBanner;

		public static RentBanner CreateBanner(RectTransform parent)
		{
			if (existingRentBanner != null)
			{
				return existingRentBanner;
			}
			RectTransform bannerRect = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(rentBannerPath)).GetComponent<RectTransform>();
			bannerRect.SetParent(parent);
			// Team modes place the banner lower, at y 135 instead of 204.
			if (ArenaHelper.currentMode == Mode.Team2 || ArenaHelper.currentMode == Mode.Team3 || ArenaHelper.currentMode == Mode.Team4)
			{
				bannerRect.anchoredPosition = new Vector2(-73f, 135f);
			}
			else
			{
				bannerRect.anchoredPosition = new Vector2(-73f, 204f);
			}
			bannerRect.localScale = new Vector3(1f, 1f, 1f);
			existingRentBanner = bannerRect.GetComponent<RentBanner>();
			return existingRentBanner;
		}

		public void Show()
		{
			MiniGameBanner.Hide();
			Save save = Saver.GetCurrenetSave();
			this.rentChar = save.rentCharacter;
			if (this.rentChar == null || !save.isRentCharacterExist)
			{
				base.gameObject.SetActive(false);
				return;
			}
			if (!save.CheckRent())
			{
				// An expired rent puts the local player back on their saved character.
				Player.BasePlayer.localPlayer.PlayerInfo.characterId = save.currentCharacter;
				Player.BasePlayer.localPlayer.InitChar(save.currentCharacter);
				base.gameObject.SetActive(false);
				return;
			}
			// The cell is built once and rebuilt through Drop only when the rented character's id
			// changes.
			if (!this.isCharacterInitialized)
			{
				this.isCharacterInitialized = true;
				this.characterCell.id = this.rentChar.characterId;
				this.characterCell.SetChar(false);
			}
			else if (this.characterCell.id != this.rentChar.characterId)
			{
				this.characterCell = this.characterCell.Drop();
				this.characterCell.id = this.rentChar.characterId;
				this.characterCell.SetChar(false);
			}
			base.gameObject.SetActive(true);
		}

		private void Update()
		{
			// Update reads rentChar, which Show assigns. The difference is in ticks of 100 ns, and
			// a negative value means the rent has expired.
			long ticksLeft = this.rentChar.endRentTime - DateTime.UtcNow.Ticks;
			if (ticksLeft < 0L)
			{
				this.characterCell = this.characterCell.Drop();
				base.gameObject.SetActive(false);
				MiniGameBanner.CreateBanner(base.transform.parent.gameObject.GetComponent<RectTransform>(), true, true);
				if (Player.BasePlayer.localPlayer != null)
				{
					Player.BasePlayer.localPlayer.InitChar(Saver.GetCurrenetSave().currentCharacter);
				}
				// Cleared so that the next Show builds a fresh cell.
				this.isCharacterInitialized = false;
				return;
			}
			if (ticksLeft > 0L)
			{
				// Example: 90 seconds left is 900,000,000 ticks, which formats as "01:30".
				this.timer.text = new DateTime(ticksLeft).ToString("mm:ss");
				return;
			}
			this.timer.text = "00:00";
		}
	}
}
