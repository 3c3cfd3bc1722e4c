/*
 * Runs a single rating prompt panel, created on demand from a resource prefab. Show increments a
 * counter stored in the save and displays the panel only when the game has not been rated and the
 * counter is not negative; "Later" sets the counter negative to hold the prompt back. "Rate" and
 * DoWithowtShow both open the store URL and record the time. OnApplicationFocus then treats a long
 * enough absence as a completed rating, saves it, unlocks Rate characters and reports the result
 * to any waiting callback.
 */
using System;
using Io.Ads;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Player;
using UnityEngine;
using UnityEngine.UI;

namespace Io.UI
{
	public class RatePanel : MonoBehaviour
	{
		protected static RatePanel instance;

		[SerializeField]
		private Text title;

		[SerializeField]
		private Text message;

		[SerializeField]
		private Button middleButton;

		[SerializeField]
		private Button rightButton;

		[SerializeField]
		private GameObject targetGameObject;

		protected static RatePanel Instance
		{
			get
			{
				// Creates the panel lazily, under the first Canvas found or under a default canvas
				// prefab when the scene has none.
				if (instance == null)
				{
					Canvas canvas = FindObjectOfType<Canvas>();
					if (canvas == null)
					{
						canvas = Instantiate(Resources.Load<GameObject>("UIPrefabs/DefaultCanvas"), Vector3.zero, Quaternion.identity).GetComponent<Canvas>();
					}
					GameObject panelObject = Instantiate(Resources.Load<GameObject>("UIPrefabs/RatePanel"), Vector3.zero, Quaternion.identity, canvas.transform);
					panelObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
					instance = panelObject.GetComponent<RatePanel>();
				}
				return instance;
			}
		}

		protected void Start()
		{
			// A panel created through Instance is already assigned, so it skips both branches and
			// keeps the active state Show gives it; any other copy is destroyed.
			if (instance == null)
			{
				instance = this;
				targetGameObject.SetActive(false);
			}
			else if (instance != this)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}

		public static bool Show(bool force = false, bool autoHide = true)
		{
			Save save = Saver.GetCurrenetSave();
			// Example: after "Later" with laterCount 3, rateTimeOut is -3. Calls raise it to -2
			// and then -1 and are suppressed, and the third call reaches 0 and shows the panel.
			// force skips this check.
			save.rateTimeOut++;
			if ((save.rate || save.rateTimeOut < 0) && !force)
			{
				Saver.SaveSave();
				return false;
			}
			// A separate PlayerPrefs counter of shows; the logged value is the count before this
			// show.
			int showCount = PlayerPrefs.GetInt("RateUs", 0);
			AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.RateUs, "ShowCount", "ShowCount", showCount);
			showCount++;
			PlayerPrefs.SetInt("RateUs", showCount);
			RatePanel panel = Instance;
			panel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			panel.targetGameObject.SetActive(true);
			return true;
		}

		private bool isRate;

		private float rateTime;

		private Action<bool> rateResult;

		public void OnLaterClick()
		{
			AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.RateUs, "ButtonPressed", "Button", "Later");
			Save save = Saver.GetCurrenetSave();
			save.rateTimeOut = -GameSettings.Loaded.rateSettings.laterCount;
			Saver.SaveSave();
			targetGameObject.SetActive(false);
		}

		public void OnRateClick()
		{
			AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.RateUs, "ButtonPressed", "Button", "RateNow");
			this.isRate = true;
			// rateTime is compared in OnApplicationFocus to judge whether the player stayed away
			// long enough.
			this.rateTime = Time.realtimeSinceStartup;
			// Set to Long while the store is open and back to Short when focus returns.
			GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Long;
			Debug.Log(GameSettings.Loaded.rateSettings.url);
			Application.OpenURL(GameSettings.Loaded.rateSettings.url);
		}

		/// <summary>
		/// If the game is already rated, result(true) runs at once; otherwise the store opens with
		/// the panel hidden, and the callback waits for OnApplicationFocus.
		/// </summary>
		public static void DoWithowtShow(Action<bool> result)
		{
			Save save = Saver.GetCurrenetSave();
			if (save.rate)
			{
				result(true);
				return;
			}
			RatePanel panel = Instance;
			panel.rateResult = result;
			panel.targetGameObject.SetActive(false);
			panel.isRate = true;
			panel.rateTime = Time.realtimeSinceStartup;
			GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Long;
			Application.OpenURL(GameSettings.Loaded.rateSettings.url);
		}

		private void OnApplicationFocus(bool hasFocus)
		{
			if (hasFocus && this.isRate)
			{
				this.isRate = false;
				GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Short;
				// realtimeSinceStartup ignores timeScale. Example: with timeOut 5, returning after
				// 3 seconds is not counted as a rating, and a waiting callback receives false.
				if (Time.realtimeSinceStartup - this.rateTime > GameSettings.Loaded.rateSettings.timeOut)
				{
					AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.RateUs, "ActionComplete", "Action", "RateNow");
					Save save = Saver.GetCurrenetSave();
					save.rate = true;
					this.targetGameObject.SetActive(false);
					// Unlocks every Rate-mode character, skipping IDs already present so that none
					// are added twice.
					for (int i = 0; i < CharacterDatabase.Database.characters.Length; i++)
					{
						CharacterDatabase.Character character = CharacterDatabase.Database.characters[i];
						if (character.buyMode == CharacterDatabase.BuyMode.Rate && !save.openedCharacters.Contains(character.id))
						{
							save.openedCharacters.Add(character.id);
						}
					}
					Saver.SaveSave();
					if (this.rateResult != null)
					{
						this.rateResult(true);
						this.rateResult = null;
					}
				}
				// This only fires when the time check failed, because the success branch clears
				// the callback after passing true.
				if (this.rateResult != null)
				{
					this.rateResult(false);
					this.rateResult = null;
				}
			}
		}
	}
}
