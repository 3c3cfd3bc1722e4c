/*
 * Registers each UI screen in a static table keyed by its Layout value, then shows or hides
 * screens by that key. Screens add themselves in Awake, so Awake must run before SetLayoutActive
 * can find them. Unless marked active or always active, a screen deactivates itself after
 * registering. Always-active screens are moved off screen instead of being disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Io.UI
{
	public class UILayout : MonoBehaviour
	{
		public enum Layout
		{
			InGame,
			MainMenu,
			CoinShop,
			CharacterShop,
			ModeSelect,
			ArenaSelect,
			EndGame,
			TeamSelect,
			DebugPanel,
			Settings,
			Info
		}

		[SerializeField]
		private bool isActive;

		[SerializeField]
		private bool alwaysActive;

		[SerializeField]
		private Layout currentLayout;

		[SerializeField]
		private GameObject[] additionalActiveGO;

		private static Dictionary<Layout, UILayout> layouts = new Dictionary<Layout, UILayout>();

		private void Awake()
		{
			// The first screen for each key wins; a later one replaces it only after the first has
			// been destroyed.
			if (!layouts.ContainsKey(currentLayout))
			{
				layouts.Add(currentLayout, this);
			}
			else if (layouts[currentLayout] == null)
			{
				layouts[currentLayout] = this;
			}
			if (!alwaysActive && !isActive)
			{
				base.gameObject.SetActive(false);
			}
		}

		public static UILayout GetLayout(Layout layout, Type componentType)
		{
			if (layouts == null)
			{
				throw new Exception("Not find");
			}
			if (layouts.ContainsKey(layout) && layouts[layout] != null)
			{
				return layouts[layout];
			}
			// When the key is unregistered, this falls back to a scene search by component type
			// and returns null if nothing is found.
			UnityEngine.Object found = UnityEngine.Object.FindObjectOfType(componentType);
			if (found != null)
			{
				return (found as MonoBehaviour).GetComponent<UILayout>();
			}
			return null;
		}

		public static void SetLayoutActive(Layout layout, bool active = true)
		{
			if (layouts.ContainsKey(layout) && layouts[layout] != null)
			{
				if (!layouts[layout].alwaysActive)
				{
					layouts[layout].gameObject.SetActive(active);
				}
				else
				{
					// Twice the screen size in pixels places the screen past the visible area;
					// showing it resets anchoredPosition to zero below.
					layouts[layout].transform.position = new Vector3(Screen.width * 2, Screen.height * 2);
				}
				if (active)
				{
					layouts[layout].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
				}
				else if (!layouts[layout].alwaysActive)
				{
					// Extra objects are turned off on hide; showing the screen does not turn them
					// back on.
					for (int i = 0; i < layouts[layout].additionalActiveGO.Length; i++)
					{
						layouts[layout].additionalActiveGO[i].SetActive(false);
					}
				}
			}
		}
	}
}
