/*
 * Keeps the running arena in a static field and derives the game mode from the arena's class name.
 * The other members map that mode to one of the LocationSettings arrays in ArenasSettings.Current.
 * SetCurrentMode must run after currentArena is assigned, as AbstractArena.Start does, because the
 * settings lookups read currentMode. IsGameRun, IsGameEnd and TransformPoint give an answer even
 * with no arena, while Settings needs one.
 */
using UnityEngine;

namespace Io.Location.Arenas
{
    public class ArenaHelper
    {
        public static IArena currentArena;
        /// <summary>
        /// True for the Classic, Classic1, KillTheKing and Smash modes; AbstractArena.Start passes
        /// it to NetworkName.GetNames.
        /// </summary>
        public static bool isSpawningNewArena;
        /// <summary>
        /// Stays Classic until SetCurrentMode runs.
        /// </summary>
        public static Mode currentMode = Mode.Classic;

        /// <summary>
        /// Reads the arena's Settings directly, so currentArena must be set.
        /// </summary>
        public static LocationSettings Settings
        {
            get
            {
                return currentArena.Settings;
            }
        }

        /// <summary>
        /// Both this and IsGameEnd report false when no arena is registered.
        /// </summary>
        public static bool IsGameRun
        {
            get
            {
                if (currentArena == null)
                {
                    return false;
                }

                return currentArena.IsGameRun;
            }
        }

        public static bool IsGameEnd
        {
            get
            {
                if (currentArena == null)
                {
                    return false;
                }

                return currentArena.IsGameEnd;
            }
        }

        /// <summary>
        /// True for the same four modes that set isSpawningNewArena.
        /// </summary>
        public static bool IsPhysicStars
        {
            get
            {
                switch (currentMode)
                {
                    case Mode.Classic:
                    case Mode.Classic1:
                    case Mode.KillTheKing:
                    case Mode.Smash:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Position of Settings in the current mode's array, compared with ==. It returns 0 both
        /// for a match at the first slot and when nothing matches.
        /// </summary>
        public static int GetCurrentIndex()
        {
            var settingsForCurrent = GetSettingsForCurrent();
            for (var i = 0; i < settingsForCurrent.Length; i++)
            {
                if (settingsForCurrent[i] == Settings)
                {
                    return i;
                }
            }

            return 0;
        }

        public static void SetCurrentMode()
        {
            // Duel and any unlisted mode fall into the default and clear isSpawningNewArena.
            currentMode = FindModeFor(currentArena);
            switch (currentMode)
            {
                case Mode.Classic:
                case Mode.Classic1:
                case Mode.KillTheKing:
                case Mode.Smash:
                    isSpawningNewArena = true;
                    break;
                case Mode.Team2:
                case Mode.Team3:
                case Mode.Team4:
                case Mode.DeathMatch:
                case Mode.Offline:
                    isSpawningNewArena = false;
                    break;
                default:
                    isSpawningNewArena = false;
                    break;
            }
        }

        /// <summary>
        /// Matches the exact runtime class name, so any arena class not listed here, including a
        /// subclass of a listed one, maps to Classic. Duel has its own mode, but the settings
        /// lookups below have no case for it: they fall back to the simple arenas, and
        /// GetArenasCount returns -1.
        /// </summary>
        public static Mode FindModeFor(IArena arena)
        {
            switch (arena.GetType().Name)
            {
                case nameof(SimpleArena):
                    return Mode.Classic;
                case nameof(SimpleArena1):
                    return Mode.Classic1;
                case nameof(TeamArena):
                    return Mode.Team2;
                case nameof(TeamArena3):
                    return Mode.Team3;
                case nameof(TeamArena4):
                    return Mode.Team4;
                case nameof(DeathMatchArena):
                    return Mode.DeathMatch;
                case nameof(KillTheKingArena):
                    return Mode.KillTheKing;
                case nameof(SmashArena):
                    return Mode.Smash;
                case nameof(OfflineArena):
                    return Mode.Offline;
                case nameof(DuelArena):
                    return Mode.Duel;
                default:
                    return Mode.Classic;
            }
        }

        /// <summary>
        /// Whole settings array for currentMode; unlisted modes such as Duel get the simple arenas.
        /// </summary>
        public static LocationSettings[] GetSettingsForCurrent()
        {
            switch (currentMode)
            {
                case Mode.Classic:
                    return ArenasSettings.Current.simpleArenas;
                case Mode.Classic1:
                    return ArenasSettings.Current.simpleArenas1;
                case Mode.Team2:
                    return ArenasSettings.Current.teamArenas;
                case Mode.Team3:
                    return ArenasSettings.Current.teamArenas3;
                case Mode.Team4:
                    return ArenasSettings.Current.teamArenas4;
                case Mode.KillTheKing:
                    return ArenasSettings.Current.killTheKing;
                case Mode.DeathMatch:
                    return ArenasSettings.Current.deathArenas;
                case Mode.Smash:
                    return ArenasSettings.Current.smashArena;
                case Mode.Offline:
                    return ArenasSettings.Current.offlineArenas;
                default:
                    return ArenasSettings.Current.simpleArenas;
            }
        }

        /// <summary>
        /// Returns the entry at level, clamped to the last entry when level is at or past the end.
        /// With 5 entries, level 100 gives index 4, which is how AbstractArena.Start picks settings
        /// for its chosen bots. An unlisted mode such as Duel gets the first simple arena.
        /// </summary>
        public static LocationSettings GetSettingsForCurrent(int level, bool sendError = true)
        {
            LocationSettings[] currentSettiongs = null;
            switch (currentMode)
            {
                case Mode.Classic:
                    currentSettiongs = ArenasSettings.Current.simpleArenas;
                    break;

                case Mode.Classic1:
                    currentSettiongs = ArenasSettings.Current.simpleArenas1;
                    break;

                case Mode.Team2:
                    currentSettiongs = ArenasSettings.Current.teamArenas;
                    break;

                case Mode.Team3:
                    currentSettiongs = ArenasSettings.Current.teamArenas3;
                    break;

                case Mode.Team4:
                    currentSettiongs = ArenasSettings.Current.teamArenas4;
                    break;

                case Mode.KillTheKing:
                    currentSettiongs = ArenasSettings.Current.killTheKing;
                    break;

                case Mode.DeathMatch:
                    currentSettiongs = ArenasSettings.Current.deathArenas;
                    break;

                case Mode.Smash:
                    currentSettiongs = ArenasSettings.Current.smashArena;
                    break;

                case Mode.Offline:
                    currentSettiongs = ArenasSettings.Current.offlineArenas;
                    break;
            }

            if (currentSettiongs == null)
            {
                return ArenasSettings.Current.simpleArenas[0];
            }
            else
            {
                if (currentSettiongs.Length <= level)
                {
                    return currentSettiongs[currentSettiongs.Length - 1];
                }
                else
                {
                    return currentSettiongs[level];
                }
            }
        }

        /// <summary>
        /// Length of the current mode's array, or -1 for a mode with no case here, such as Duel.
        /// </summary>
        public static int GetArenasCount()
        {
            LocationSettings[] currentSettiongs = null;
            switch (currentMode)
            {
                case Mode.Classic:
                    currentSettiongs = ArenasSettings.Current.simpleArenas;
                    break;

                case Mode.Classic1:
                    currentSettiongs = ArenasSettings.Current.simpleArenas1;
                    break;

                case Mode.Team2:
                    currentSettiongs = ArenasSettings.Current.teamArenas;
                    break;

                case Mode.Team3:
                    currentSettiongs = ArenasSettings.Current.teamArenas3;
                    break;

                case Mode.Team4:
                    currentSettiongs = ArenasSettings.Current.teamArenas4;
                    break;

                case Mode.KillTheKing:
                    currentSettiongs = ArenasSettings.Current.killTheKing;
                    break;

                case Mode.DeathMatch:
                    currentSettiongs = ArenasSettings.Current.deathArenas;
                    break;

                case Mode.Smash:
                    currentSettiongs = ArenasSettings.Current.smashArena;
                    break;

                case Mode.Offline:
                    currentSettiongs = ArenasSettings.Current.offlineArenas;
                    break;
            }

            if (currentSettiongs == null)
            {
                return -1;
            }

            return currentSettiongs.Length;
        }

        /// <summary>
        /// Same mapping as GetSettingsForCurrent(), but for a given mode rather than currentMode.
        /// </summary>
        public static LocationSettings[] GetSettingsFor(Mode mode)
        {
            switch (mode)
            {
                case Mode.Classic:
                    return ArenasSettings.Current.simpleArenas;
                case Mode.Classic1:
                    return ArenasSettings.Current.simpleArenas1;
                case Mode.Team2:
                    return ArenasSettings.Current.teamArenas;
                case Mode.Team3:
                    return ArenasSettings.Current.teamArenas3;
                case Mode.Team4:
                    return ArenasSettings.Current.teamArenas4;
                case Mode.KillTheKing:
                    return ArenasSettings.Current.killTheKing;
                case Mode.DeathMatch:
                    return ArenasSettings.Current.deathArenas;
                case Mode.Smash:
                    return ArenasSettings.Current.smashArena;
                case Mode.Offline:
                    return ArenasSettings.Current.offlineArenas;
                default:
                    return ArenasSettings.Current.simpleArenas;
            }
        }

        /// <summary>
        /// Scales a position by the arena's current shrink percent; for example, (10, -4) at 50%
        /// becomes (5, -2). With no arena the point is returned unchanged.
        /// </summary>
        public static Vector2 TransformPoint(Vector2 oldPos)
        {
            if (currentArena == null)
            {
                return oldPos;
            }

            return new Vector2(oldPos.x * currentArena.CurrentArenaSizePercent.x, oldPos.y * currentArena.CurrentArenaSizePercent.y);
        }
    }
}
