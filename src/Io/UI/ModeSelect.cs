/*
 * Runs the game-mode selection screen. On enable it shows the current stars and trophies and hides
 * each mode's lock overlay once the best trophy count reaches that mode's threshold. Each mode
 * button checks the lock through CheckIsOpen and logs analytics. Most modes then pick an arena
 * with GetCurrentSettings, queue it as the SettingsNumber level argument and load the mode's
 * scene. GetCurrentSettings picks the arena from the trophy count, with a margin so a player does
 * not drop back a tier at once, and records progression and unlock events.
 */
using Io.Ads;
using Io.Assets.Scripts.Helpers;
using Io.Localization;
using Io.Location;
using Io.Sounds;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameAnalyticsSDK;
using Io.Helpers.SaveSystem;
using Data = Io.Helpers.SaveSystem.Data;
using Arenas = Io.Location.Arenas;

namespace Io.UI
{
    public class ModeSelect : MonoBehaviour
    {
        [SerializeField]
        private Text stars;
        [SerializeField]
        private Text trophy;
        /// <summary>
        /// Each label's text holds the trophy threshold for one mode, and its parent object is that
        /// mode's lock overlay.
        /// </summary>
        [SerializeField]
        private Text[] modsLocksCounters;

        private const string deathArena = "DeathArena";
        private const string simpleArena = "SimpleArena";
        private const string killTheKing = "KillTheKingArena";
        private const string smashArena = "SmashArena";
        private const string duelArena = "DuelSelect";

        private void OnEnable()
        {
            stars.text = Saver.GetCurrenetSave().Stars.ToString();
            trophy.text = Saver.GetCurrenetSave().Trophy.ToString();

            int best = Saver.GetCurrenetSave().bestTrophy;
            foreach(Text t in modsLocksCounters)
            {
                // int.Parse throws if a label holds anything but an integer. For example, with
                // best = 120 a label reading "100" hides its overlay, while one reading "150"
                // keeps it.
                int count = int.Parse(t.text);
                if (count <= best)
                {
                    t.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        public void OnBack()
        {
            UILayout.SetLayoutActive(UILayout.Layout.ModeSelect, false);
            UILayout.SetLayoutActive(UILayout.Layout.MainMenu, true);
        }

        /// <summary>
        /// Classic mode has no lock check; it uses the main trophy count and arena fields of the
        /// save.
        /// </summary>
        public void OnSimple()
        {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Classic mode");
            AnaliticsManager.LogFaceBookEvent("Mode Classic button");
            Data.Save s = Saver.GetCurrenetSave();
            // The arena indices are passed by ref, so GetCurrentSettings writes the chosen and
            // highest arena back into s.
            GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, GetCurrentSettings(ArenasSettings.Current.simpleArenas,
                Arenas.Mode.Classic, GameSettings.Loaded.trophyToReturn, s.Trophy, ref s.currentArena, ref s.maxCurrentArena));
            LoadingPanel.Instance.Show(true);
            SceneManager.LoadSceneAsync(simpleArena);
            LoadingPanel.Instance.Show(true);
        }

        /// <summary>
        /// Unlike the other modes, this loads no scene itself and only opens the simple loader.
        /// </summary>
        public void OnSimple1(GameObject button)
        {
            if(!CheckIsOpen(button))
            {
                return;
            }

            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Pro mode");
            AnaliticsManager.LogFaceBookEvent("Mode Pro button");
            
            LoadingPanel.Instance.ShowSimpleLoader();
        }

        public void OnDeath(GameObject button)
        {
            if(!CheckIsOpen(button))
            {
                return;
            }

            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Survival mode");
            AnaliticsManager.LogFaceBookEvent("Mode Survival button");
            Data.Save s = Saver.GetCurrenetSave();
            GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, GetCurrentSettings(ArenasSettings.Current.deathArenas,
                Arenas.Mode.DeathMatch, GameSettings.Loaded.trophyToReturn, s.Trophy, ref s.currentArena, ref s.maxCurrentArena));
            LoadingPanel.Instance.Show(true);
            SceneManager.LoadSceneAsync(deathArena);
            LoadingPanel.Instance.Show(true);
        }

        public void OnTeam(GameObject button)
        {
            if (!CheckIsOpen(button))
            {
                return;
            }
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Team Select");
            AnaliticsManager.LogFaceBookEvent("Team Select button");
			UILayout.SetLayoutActive(UILayout.Layout.TeamSelect, true);
			UILayout.SetLayoutActive(UILayout.Layout.ModeSelect, false);
        }

        public void OnKillTheKing(GameObject button)
        {
            if (!CheckIsOpen(button))
            {
                return;
            }
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "KillTheKing mode");
            AnaliticsManager.LogFaceBookEvent("Mode KillTheKing button");
            Data.Save s = Saver.GetCurrenetSave();
            // King mode keeps its own trophy and arena counters and its own margin,
            // trophyToReturnKing.
            GameManager.Instance.AddArgument(GameManager.LevelArguments.SettingsNumber, GetCurrentSettings(
                ArenasSettings.Current.killTheKing, Arenas.Mode.KillTheKing, GameSettings.Loaded.trophyToReturnKing, s.kingTrophy.Trophy, ref s.kingTrophy.currentArena, ref s.kingTrophy.maxCurrentArena));
            LoadingPanel.Instance.Show(true);
            SceneManager.LoadSceneAsync(killTheKing);
            LoadingPanel.Instance.Show(true);
        }

        public void OnSmash(GameObject button)
        {
            if (!CheckIsOpen(button))
            {
                return;
            }
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Smash mode");
            AnaliticsManager.LogFaceBookEvent("Mode Smash button");
            Data.Save s = Saver.GetCurrenetSave();
            // Smash mode uses its own counters but the shared trophyToReturn margin.
            GameManager.Instance.AddArgument(
                GameManager.LevelArguments.SettingsNumber, GetCurrentSettings(
                ArenasSettings.Current.smashArena, Arenas.Mode.Smash, GameSettings.Loaded.trophyToReturn, s.smashTrophy.Trophy, ref s.smashTrophy.currentArena, ref s.smashTrophy.maxCurrentArena));
            LoadingPanel.Instance.Show(true);
            SceneManager.LoadSceneAsync(smashArena);
            LoadingPanel.Instance.Show(true);
        }

	    public void OnDuel(GameObject button)
	    {
		    if (!CheckIsOpen(button))
		    {
			    return;
		    }
		    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Duel mode");
		    AnaliticsManager.LogFaceBookEvent("Mode Duel button");
            // With fewer than 50 duel chips the duel loader is shown and the scene is not loaded.
            if (Saver.GetCurrenetSave().duelChipps < 50)
            {
                LoadingPanel.Instance.ShowDuelLoader();
                return;
            }

            LoadingPanel.Instance.Show(true);
            SceneManager.LoadSceneAsync(duelArena);
            LoadingPanel.Instance.Show(true);
        }

        /// <summary>
        /// The button must have a child named LockBack; if it is active the mode counts as locked
        /// and the cannot-buy sound plays.
        /// </summary>
        private bool CheckIsOpen(GameObject button)
        {
            if (button.transform.Find("LockBack").gameObject.activeSelf)
            {
                SoundManager.Play(SoundType.OnCantBuy);
                return false;
            }
            SoundManager.Play(SoundType.UiClick);
            return true;
        }

        /// <summary>
        /// Walks the arenas in order and stops at the first whose trophyMin exceeds trophyCount,
        /// taking the one before it (or arena 0). If none exceeds it, the last arena is taken. An
        /// empty array makes the last-arena lookup fail.
        /// </summary>
        public static LocationSettings GetCurrentSettings(LocationSettings[] arenas, Arenas.Mode mode, int minDiff, int trophyCount, 
            ref int currentArena, ref int currentMax )
        {
            LocationSettings result = null;
            int arenaNum = -1;
            for (int i = 0; i < arenas.Length; i++)
            {
                if (arenas[i].trophyMin > trophyCount)
                {
                    if(i > 0)
                    {
                        arenaNum = i - 1;
                        result = arenas[i - 1];
                    }
                    else
                    {
                        arenaNum = 0;
                        result = arenas[0];
                    }
                    break;
                }
            }

            if (arenaNum < 0)
            {
                arenaNum = arenas.Length - 1;
                result = arenas[arenaNum];
            }

            // Margin against dropping a tier: a player one tier above the computed arena keeps it
            // while trophies stay at or above that tier's trophyMin minus minDiff. For example,
            // with trophyMin values 0, 100, 200, minDiff 20 and currentArena 1: 90 trophies keeps
            // arena 1 (80 ≤ 90), while 70 trophies drops to arena 0.
            if (arenaNum + 1 == currentArena)
            {
                if (arenas[currentArena].trophyMin - minDiff <= trophyCount)
                {
                    result = arenas[currentArena];
                    arenaNum = currentArena;
                }
            }

            // Progression events go to GameAnalytics: a move up logs the old arena as complete, a
            // drop logs it as a fail, and either way the new arena is logged as started.
            if (currentArena < arenaNum)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, GetResources(mode), currentArena);
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, GetResources(mode), arenaNum);
            }
            else if (currentArena > arenaNum)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, GetResources(mode), currentArena);
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, GetResources(mode), arenaNum);
            }

            currentArena = arenaNum;

            // currentMax only grows; each new high triggers an unlock event, logged under a
            // separate name for King mode.
            if (currentMax < currentArena)
            {
                currentMax = currentArena;
                if (mode == Arenas.Mode.KillTheKing)
                {
                    AnaliticsManager.LogFaceBookEvent("Unlock arena King" + currentMax);
                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.Arena, "UnlockNextKing", "Arena", currentMax, true);
                }
                else
                {
                    AnaliticsManager.LogFaceBookEvent("Unlock arena " + currentMax);
                    AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.Arena, "UnlockNext", "Arena", currentMax, true);
                }
            }

            return result;
        }

        /// <summary>
        /// Gives the progression name GameAnalytics uses for each mode; any mode not listed falls
        /// back to "Classic".
        /// </summary>
        public static string GetResources(Arenas.Mode mode)
        {
            switch (mode)
            {
                case Arenas.Mode.Classic:
                    return "Classic";
                case Arenas.Mode.Classic1:
                    return "1SwordPro";
                case Arenas.Mode.Team2:
                    return "Team2";
                case Arenas.Mode.Team3:
                    return "Team3";
                case Arenas.Mode.Team4:
                    return "Team4";
                case Arenas.Mode.KillTheKing:
                    return "KillTheKing";
                case Arenas.Mode.DeathMatch:
                    return "Survival";
                case Arenas.Mode.Smash:
                    return "Smash";
                case Arenas.Mode.Offline:
                    return "Offline";
            };
            return "Classic";
        }

        private void Update()
        {
            // The Escape key, which is also the Android back button in Unity, returns to the main
            // menu.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBack();
            }
        }
    }
}
