/*
 * Upgrades a loaded save to the current app version. CheckForMigration first applies checks that
 * run on every load. It then picks an entry point in a chain of steps from the stored version
 * string. Each step does its work and then calls base.HandleRequest, which follows Next until a
 * step returns null. Afterwards FixNoAds runs and the version is stamped with Application.version;
 * both are skipped if an earlier step throws. Ad-removal flags are mirrored into the NoAds
 * PlayerPrefs key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Io.Ads;
using Io.Helpers.SaveSystem.CloudSave;
using Io.Helpers.SaveSystem.Data;
using UnityEngine;

namespace Io.Helpers.SaveSystem
{
    public abstract class SaveMigration
    {
        protected abstract SaveMigration Next { get; }

        public static void CheckForMigration(Save save)
        {
            if (save == null)
            {
                return;
            }

            EveryTimeCheck(save);
            try
            {
                if (string.IsNullOrEmpty(save.version))
                {
                    new MigrationFromBeyond15().HandleRequest(save);
                }
                else
                {
                    // The version's digits are joined into one number. "1.5.2" gives 152 and
                    // starts at MigrationFromBeyond16. "1.6.3" gives 163 and runs only
                    // MigrationFromBeyond161. Versions of 164 and above run no chain step. A
                    // non-numeric part makes int.Parse throw, which lands in the catch.
                    var versionNum = int.Parse(save.version.Replace(".", string.Empty));
                    if (versionNum <= 152)
                    {
                        new MigrationFromBeyond16().HandleRequest(save);
                    }
                    else if (versionNum < 164)
                    {
                        new MigrationFromBeyond161().HandleRequest(save);
                    }
                }

                new FixNoAds().HandleRequest(save);
                // Set only after every step succeeds, so a failed migration keeps the old version
                // and runs again on the next load.
                save.version = Application.version;

            }
            catch (Exception e)
            {
                Debug.LogException(new Exception("Migration faild", e));
            }
        }

        /// <summary>
        /// Records the active boost level and start level as bought if they are missing. Boost
        /// level 1 and start level 0 are defaults and are not recorded.
        /// </summary>
        private static void EveryTimeCheck(Save save)
        {
            if (save.boostLevel > 1 && !save.buyedBoost.Contains(save.boostLevel))
            {
                save.buyedBoost.Add(save.boostLevel);
            }

            if (save.startLevel != 0 && !save.buyedStartLevel.Contains(save.startLevel))
            {
                save.buyedStartLevel.Add(save.startLevel);
            }
        }

        /// <summary>
        /// Default step: pass the save to Next. Next builds a new instance on every read, so steps
        /// share no state.
        /// </summary>
        protected virtual void HandleRequest(Save save)
        {
            if (Next != null)
            {
                Next.HandleRequest(save);
            }
        }

        /// <summary>
        /// Oldest path. Grants two characters by id, turns past purchases into ad removal, and
        /// replaces the hidden-character list with a best-character showing scheduled one day
        /// later.
        /// </summary>
        internal class MigrationFromBeyond15 : SaveMigration
        {
            protected override SaveMigration Next { get { return new MigrationFromBeyond16(); } }

            protected override void HandleRequest(Save save)
            {
                if (!save.openedCharacters.Contains("6542b236-f3c5-463d-9f9e-23033f8bd9d2"))
                {
                    save.openedCharacters.Add("6542b236-f3c5-463d-9f9e-23033f8bd9d2");
                }

                if (!save.openedCharacters.Contains("4bf56b96-f30f-4ba3-8c9b-c985542d1704"))
                {
                    save.openedCharacters.Add("4bf56b96-f30f-4ba3-8c9b-c985542d1704");
                }

                if (save.noTimer)
                {
                    save.noAds = true;
                    PlayerPrefs.SetInt("NoAds", 1);
                    save.noTimer = true;
                }

                // starsModificator of 8 or more grants both noAds and noTimer. starsModificator of
                // 4 or more, boostLevel of 2 or more, or startLevel of 20 or more grants noAds
                // alone.
                if (save.starsModificator >= 8)
                {
                    save.noAds = true;
                    PlayerPrefs.SetInt("NoAds", 1);
                    save.noTimer = true;
                }

                if (save.starsModificator >= 4 || save.boostLevel >= 2 || save.startLevel >= 20)
                {
                    save.noAds = true;
                    PlayerPrefs.SetInt("NoAds", 1);
                }

                // Owning any of these four characters while hideChar is non-empty sets
                // isNeedToShowBestChar, schedules it a day out and empties hideChar. Because the
                // list is emptied, this fires at most once per save.
                if (save.openedCharacters.Contains("c3e0cb6e-64a4-4dff-a3a4-7004cbeaf64c")
                    || save.openedCharacters.Contains("db77e9a3-a717-4d22-8962-71e26269aba1")
                    || save.openedCharacters.Contains("adba232f-9ea1-4009-b5a0-5cfec2caff75")
                    || save.openedCharacters.Contains("65dd783f-0a94-4513-b899-1a1eb6c2392a"))
                {
                    if (save.hideChar.Count != 0)
                    {
                        save.isNeedToShowBestChar = true;
                        save.bestCharNextTime = System.DateTime.UtcNow.AddDays(1).Ticks;
                        save.hideChar.Clear();
                    }
                }

                base.HandleRequest(save);
            }
        }

        internal class MigrationFromBeyond16 : SaveMigration
        {
            protected override SaveMigration Next { get { return new MigrationFromBeyond161(); } }

            protected override void HandleRequest(Save save)
            {
                // Replaces endGameSave with a fresh object and drops whatever was stored.
                save.endGameSave = new EndGameSave();

                base.HandleRequest(save);
            }
        }

        internal class MigrationFromBeyond161 : SaveMigration
        {
            protected override SaveMigration Next { get { return null; } }

            protected override void HandleRequest(Save save)
            {

                // Creates the lists if the loaded data left them null, before they are read.
                if (save.buyedBoost == null)
                {
                    save.buyedBoost = new List<int>();
                }

                if (save.boostLevel > 1 && !save.buyedBoost.Contains(save.boostLevel))
                {
                    save.buyedBoost.Add(save.boostLevel);
                }

                if (save.buyedStartLevel == null)
                {
                    save.buyedStartLevel = new List<int>();
                }

                if (save.startLevel != 0 && !save.buyedStartLevel.Contains(save.startLevel))
                {
                    save.buyedStartLevel.Add(save.startLevel);
                }

                // Without a purchasing manager the store checks are skipped, and the chain still
                // continues.
                if (InAppPurchasingManager.current == null)
                {
                    base.HandleRequest(save);
                    return;
                }

                // One bought product is enough to set noAds, so each loop stops at its first
                // match. Start levels below 20 are not checked. Product ids are the prefix plus
                // the number, for example Boost3 or Lvl30.
                foreach (var boost in save.buyedBoost)
                {
                    if (InAppPurchasingManager.current.IsProductBuyed("Boost" + boost))
                    {
                        save.noAds = true;
                        PlayerPrefs.SetInt("NoAds", 1);
                        break;
                    }
                }

                foreach (var lvl in save.buyedStartLevel)
                {
                    if (lvl < 20)
                    {
                        continue;
                    }
                    if (InAppPurchasingManager.current.IsProductBuyed("Lvl" + lvl))
                    {
                        save.noAds = true;
                        PlayerPrefs.SetInt("NoAds", 1);
                        break;
                    }
                }
                base.HandleRequest(save);
            }
        }
        
        /// <summary>
        /// Runs after any chain. noTimer or premium sets noAds. So does any bought pack whose name
        /// lacks "starterpack", compared case-insensitively. Example: a buyedPacks holding only
        /// "StarterPack_A" leaves noAds unchanged.
        /// </summary>
        internal class FixNoAds {
            public void HandleRequest(Save save)
            {
                if (save.noTimer || save.premium || save.buyedPacks.Any(p => !p.ToLower().Contains("StarterPack".ToLower())))
                {
                    save.noAds = true;
                    PlayerPrefs.SetInt("NoAds", 1);
                }
            }
        }
    }
}
