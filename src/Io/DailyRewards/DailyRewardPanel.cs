/*
 * Shows the save's daily rewards as cells in a horizontal scroll view. Show opens only when a day
 * has passed since save.lastInGameTimeDaily, while ShowWithoutCheck opens on demand; both generate
 * rewards when the save has none and build the cells once through a coroutine. Neither opens while
 * RealDateTime is uninitialized unless settings allow fake time, and a RealDateTime event hides an
 * open panel when real time is lost. MoveTo scrolls a cell to the centre, then runs the given
 * actions and raises RefreshUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Io.Ads;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Sounds;
using Io.UI.Rent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Io.DailyRewards
{
	
	
	
	public class DailyRewardPanel:MonoBehaviour
	{
		private const string PrefabPath = "UIPrefabs/DaylyReward";
		/// <summary>
		/// Minutes in one day: 60 × 24 = 1440.
		/// </summary>
		public const int TimeToEarnDayly = 60 * 24 * 1; //(60*24*1) 
		[SerializeField] private ScrollRect scrollRect;
		[SerializeField] private RectTransform contentPanel;
		[SerializeField] private GameObject cell;
		private static DailyRewardPanel currentPanel;
		private bool isEndGame;
		private bool isWasInitialized;


		/// <summary>
		/// Returns the cached panel, else any found in the scene, else instantiates the prefab from
		/// Resources under the first Canvas found, centred at unit scale.
		/// </summary>
		public static DailyRewardPanel CurrentPanel
		{
			get
			{
				if (currentPanel == null)
				{
					currentPanel = FindObjectOfType<DailyRewardPanel>();
					if (currentPanel == null)
					{
						var canvas = FindObjectOfType<Canvas>();
						var panel = Instantiate(Resources.Load<GameObject>(PrefabPath), Vector3.zero, Quaternion.identity,
							canvas.transform);
						var rect = panel.GetComponent<RectTransform>();
						rect.anchoredPosition = Vector2.zero;
						rect.localScale = Vector3.one;
						currentPanel = panel.GetComponent<DailyRewardPanel>();

					}

				}

				return currentPanel;
			}
		}

		public void Awake()
		{
			// Caching here matters because the object is hidden next, and FindObjectOfType does
			// not find inactive objects.
			currentPanel = this;
			// Removed again in OnDestroy.
			RealDateTime.RealTimeWasUpdate += RealDateTimeOnRealTimeWasUpdate;
			gameObject.SetActive(false);

			
		}
		
		public void Show(bool isEndGameNow)
		{
			if(!RealDateTime.isInitialized&&!Assets.Scripts.Helpers.InstantSettings.CurrentSettings.socialWorksWithFakeTime)
				return;
			
			
			this.isEndGame = isEndGameNow;
			var save = Saver.GetCurrenetSave();
			if (save.rewards == null||save.rewards.Length==0)
			{
				DailyRewardGenerator.GenereteRewards(save);
			}
			// The stored value is read as DateTime ticks.
			var lastEnter = new DateTime(save.lastInGameTimeDaily);
			// Only opens when at least 1440 minutes have passed since lastInGameTimeDaily;
			// otherwise nothing is built. Cells already built are shown again, not rebuilt.
			if ((RealDateTime.Now - lastEnter).TotalMinutes >= TimeToEarnDayly)
			{
				gameObject.SetActive(true);
				GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
			}
			else
				return;
			gameObject.SetActive(true);
			if(isWasInitialized)
				return;
			StartCoroutine(CreateCellWithCor(save));
		}

		private void RealDateTimeOnRealTimeWasUpdate()
		{
			// Hides only a visible panel, and only when real time is no longer initialized.
			if (gameObject.activeSelf && !RealDateTime.isInitialized)
			{
				gameObject.SetActive(false);
			}
		}

		public void ShowWithoutCheck()
		{
			if(!RealDateTime.isInitialized&&!Assets.Scripts.Helpers.InstantSettings.CurrentSettings.socialWorksWithFakeTime)
				return;
			AnaliticsManager.LogFaceBookEvent("Daily reward button");
			SoundManager.Play(SoundType.UiClick);
			gameObject.SetActive(true);
			GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			if(isWasInitialized)
				return;
			
			
			var save = Saver.GetCurrenetSave();
			if (save.rewards == null||save.rewards.Length==0)
			{
				DailyRewardGenerator.GenereteRewards(save);
			}
			StartCoroutine(CreateCellWithCor(save));
		}

		public void Close()
		{
			// Closing is ignored while a cell animation runs.
			if(DailyRewardCell.IsAnimNow)
				return;
			
			SoundManager.Play(SoundType.UiClick);
			gameObject.SetActive(false); 
			
			// Outside scene build index 1 a banner is created on the parent; isEndGame keeps the
			// value from the last Show, since ShowWithoutCheck does not set it.
			if (SceneManager.GetActiveScene().buildIndex != 1)
			{
				MiniGameBanner.CreateBanner(transform.parent.gameObject.GetComponent<RectTransform>(), isEndGame, true);
			}
		}

		public void Left()
		{
			
			SoundManager.Play(SoundType.UiClick);
			
			// The step grows with the reward count: 30 rewards move 0.03 of the scroll range per
			// press, stopping at 0.
			if (scrollRect.horizontalNormalizedPosition - Saver.GetCurrenetSave().rewards.Length*0.001f > 0)
			{
				scrollRect.horizontalNormalizedPosition -= Saver.GetCurrenetSave().rewards.Length*0.001f;
			}
			else
			{
				scrollRect.horizontalNormalizedPosition = 0;
			}
		}

		public void Right()
		{
			SoundManager.Play(SoundType.UiClick);
			// Same step as Left, stopping at 1.
			if (scrollRect.horizontalNormalizedPosition + Saver.GetCurrenetSave().rewards.Length*0.001f < 1)
			{
				scrollRect.horizontalNormalizedPosition += Saver.GetCurrenetSave().rewards.Length*0.001f;
			}
			else
			{
				scrollRect.horizontalNormalizedPosition = 1;
			}
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Close();
			}
		}

		/// <summary>
		/// Starts with an empty handler so raising it with no subscribers does not throw.
		/// </summary>
		public static event Action RefreshUI = () => { };

		public IEnumerator MoveTo(int moveTo, List<Action> actions)
		{
			// Waits a frame so the layout group has sized and placed the cells before they are
			// measured.
			yield return new WaitForEndOfFrame();

			var group = contentPanel.GetComponent<HorizontalLayoutGroup>();
			var width = contentPanel.GetChild(moveTo).GetComponent<RectTransform>().sizeDelta.x;

			// Cell centre minus half the viewport, taking every cell as wide as cell moveTo.
			// Example: padding 10, width 200, spacing 20, moveTo 3, viewport 600 gives 10 + 600 +
			// 60 + 100 − 300 = 470.
			var pos = group.padding.left + width * moveTo + group.spacing * moveTo + width / 2 -
			          scrollRect.GetComponent<RectTransform>().sizeDelta.x / 2;
			// The scroll range is the content width less the viewport width.
			var range = contentPanel.sizeDelta.x - scrollRect.GetComponent<RectTransform>().sizeDelta.x;
			// A position past the range is cut to it, and Clamp01 lifts a negative one to 0; with
			// range 1000, 470 becomes 0.47.
			if (pos > range)
			{
				pos = range;
			}

			scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(pos / range);
			// Actions run after the scroll position is set, then RefreshUI tells listeners to
			// redraw.
			foreach (var action in actions)
			{
				action();
			}

			RefreshUI();
		}

		private IEnumerator CreateCellWithCor(Save save)
		{
			
			// The first unreceived reward is Next and later unreceived ones are Future. A received
			// reward gets a cell, as Last, only when the following reward is unreceived. Example:
			// received flags T, T, F, F give no cell for index 0, Last for 1, Next for 2 and
			// Future for 3.
			var isCurrentFound = false;

			var scale = new Vector3(1, 1, 1);
			var nextDt = RealDateTime.Now;
			for (int i = 0; i < save.rewards.Length; i++)
			{
				DailyRewardCell.DailyTimeType time = DailyRewardCell.DailyTimeType.Last;
				if (save.rewards[i].recived)
				{
					if (i + 1 >= save.rewards.Length)
						continue;
					if (save.rewards[i + 1].recived)
					{
						continue;
					}
				}
				else
				{
					if (!isCurrentFound)
					{
						time = DailyRewardCell.DailyTimeType.Next;
						isCurrentFound = true;
					}
					else
					{
						nextDt = nextDt.AddMinutes(TimeToEarnDayly);
						time = DailyRewardCell.DailyTimeType.Future;
					}
				}

				var instCell = Instantiate(cell, contentPanel).GetComponent<DailyRewardCell>();
				instCell.transform.localScale = scale;
				instCell.Init(time, save.rewards[i], i, this);
				// Indexes 0 and 1 are built in the same frame; from index 2 on, each built cell
				// waits one frame.
				if (i >= 2)
					yield return null;
			}

			// Set only after every cell exists, so Show and ShowWithoutCheck do not build the list
			// twice.
			isWasInitialized = true;
		}

		private void OnDestroy()
		{
			// Detaches from the static event so it no longer calls back into the destroyed panel.
			RealDateTime.RealTimeWasUpdate -= RealDateTimeOnRealTimeWasUpdate;
		}
	}
}
