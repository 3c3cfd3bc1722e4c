/*
 * Picks random display names from a list stored encrypted in StreamingAssets/Settings.ini, one
 * name per line. GetNames builds a whole batch and can also reset a buffer of upcoming names.
 * GetNewName hands that buffer out one entry at a time and refills it when it runs out. Each
 * refill and each GetNames call reads and decrypts the file again.
 */
using System;
using System.Collections.Generic;
using Io.Helpers.Encription;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Io.Assets.Scripts.Helpers;
using System.Text;
using UnityEngine;

namespace Io.Network
{
    public static class NetworkName
    {
        /// <summary>
        /// Buffer of pre-drawn names read by GetNewName, with currentNext as the cursor into it.
        /// </summary>
        private static string[] nextNames;
        private static int currentNext;

        /// <summary>
        /// Slots are first filled with random list names, then overwritten at random indices. Saved
        /// enemies each get a chance equal to enemySpawnChance, and every required name gets a
        /// slot. Because indices can repeat, a later write can replace a required name written
        /// earlier, and duplicates are possible.
        /// </summary>
        public static string[] GetNames(int lenght, List<string> requiredNames, bool isNeedNextNames)
        {
            string[] names = LoadAllNames();
            string[] result = new string[lenght];

            for (int i = 0; i < lenght; i++)
            {
                result[i] = names[UnityEngine.Random.Range(0, names.Length)];
            }

            // The buffer is set to twice the batch size and the cursor is reset. With lenght 5,
            // GetNewName then has 10 names before its first refill.
            if (isNeedNextNames)
            {
                currentNext = 0;
                nextNames = new string[(lenght) * 2];
                for (int i = 0; i < lenght * 2; i++)
                {
                    nextNames[i] = names[UnityEngine.Random.Range(0, names.Length)];
                }
            }
            Save save = Saver.GetCurrenetSave();
            for (int i = 0; i < save.enemies.allEnemies.Length; i++)
            {
                if (UnityEngine.Random.value < GameSettings.Loaded.enemySpawnChance)
                {
                    result[UnityEngine.Random.Range(0, result.Length)] = save.enemies.allEnemies[i].name;
                }
            }
            for (int i = 0; i < requiredNames.Count; i++)
            {
                result[UnityEngine.Random.Range(0, result.Length)] = requiredNames[i];
            }
            return result;
        }

        public static string GetNewName()
        {
            // If GetNames never asked for a buffer, a 30-name buffer is drawn lazily on first use.
            if (nextNames == null)
            {
                string[] names = LoadAllNames();
                nextNames = new string[30];
                for (int i = 0; i < nextNames.Length; i++)
                {
                    nextNames[i] = names[UnityEngine.Random.Range(0, names.Length)];
                }
            }
            string result = nextNames[currentNext];

            currentNext++;
            // On wrap-around the buffer is redrawn at its current length, so the size set by
            // GetNames or the default of 30 is kept.
            if (currentNext >= nextNames.Length)
            {
                currentNext = 0;
                string[] names = LoadAllNames();
                nextNames = new string[nextNames.Length];
                for (int i = 0; i < nextNames.Length; i++)
                {
                    nextNames[i] = names[UnityEngine.Random.Range(0, names.Length)];
                }
            }

            return result;
        }

        private static string[] LoadAllNames()
        {
            WWW fileReader = new WWW(Application.streamingAssetsPath + "/Settings.ini");
            // Spins until the read finishes, so the caller blocks for the whole file load.
            while (!fileReader.isDone)
            {
            }
            byte[] result = fileReader.bytes;
            result = Encriptor.Decrypt(result, Encoding.UTF8.GetBytes("NAMES_KEY_PLACEHOLDER"));
            // Splits on either CRLF or LF. StringSplitOptions.None keeps empty entries, so a
            // trailing newline adds an empty string that can be drawn as a name.
            return Encoding.UTF8.GetString(result).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        }
    }
}
