using System;
using System.IO;
using System.Text;
using System.Threading;
using Io.Helpers.Encription;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Game.Tests.Services
{
    /// <summary>
    /// The files these services read, written as the game or its servers write them, and the wait for work the game
    /// does off the main thread (the save writer) or on the frames after a Firebase task ends (its continuations).
    /// </summary>
    internal static class ServiceData
    {
        private static readonly byte[] SaveKey = Encoding.UTF8.GetBytes("<SAVE_KEY_16CHR>");

        public static bool WaitFor(Func<bool> condition)
        {
            return Host.RunUntil(() =>
            {
                Thread.Sleep(1);
                return condition();
            }, 5000);
        }

        /// <summary>Waits until the save writer has put a save that passes the check on disk.</summary>
        public static bool WaitForSaveFile(Func<Save, bool> check)
        {
            return WaitFor(() =>
            {
                try
                {
                    return check(Decode(File.ReadAllBytes(Saver.SavePath)));
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        /// <summary>The save as Save.dat or the cloud holds it: the game's own serializer.</summary>
        public static byte[] Encode(Save save)
        {
            bool success;
            return SaveSerializer.GetSerizalizedSave(save, out success);
        }

        public static Save Decode(byte[] data)
        {
            return JsonUtility.FromJson<Save>(Encoding.UTF8.GetString(Encriptor.Decrypt(data, SaveKey)));
        }

        public static void WriteSaveFile(Save save)
        {
            File.WriteAllBytes(Saver.SavePath, Encode(save));
        }

        /// <summary>The Play Games saved game "Save", as the saved-games stand-in keeps it.</summary>
        public static string CloudPath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayGamesSavedGames", "Save"); }
        }

        public static void WriteCloudSave(Save save)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CloudPath));
            File.WriteAllBytes(CloudPath, Encode(save));
        }

        public static Save ReadCloudSave()
        {
            return Decode(File.ReadAllBytes(CloudPath));
        }

        /// <summary>The Firebase database stand-in's server data.</summary>
        public static void WriteDatabase(string json)
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "FirebaseDatabase.json"), json.Replace('\'', '"'));
        }

        public static string ReadDatabase()
        {
            return File.ReadAllText(Path.Combine(Application.persistentDataPath, "FirebaseDatabase.json"));
        }
    }
}
