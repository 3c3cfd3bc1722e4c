using System;
using System.Threading;
using Io.Helpers.SaveSystem;
using Io.Helpers.SaveSystem.Data;
using UnityEngine;

namespace Game.Tests.Shop
{
    /// <summary>
    /// A fresh player with the sound off (no SoundManager prefab) and no other apps installed, and
    /// the objects that the shop's scenes and prefabs hold.
    /// </summary>
    public abstract class ShopTest : GameTest, IDisposable
    {
        protected ShopTest()
        {
            Saver.SetPrefsBool("audio", false);
            InstalledPackages(null);
        }

        public void Dispose()
        {
            InstalledPackages(null);
        }

        /// <summary>Frames with a millisecond between them, for backend answers that arrive off the main thread.</summary>
        protected static bool RunUntilAnswered(Func<bool> answered)
        {
            return Host.RunUntil(() =>
            {
                Thread.Sleep(1);
                return answered();
            }, 5000);
        }

        /// <summary>The save as the next start reads it from the file.</summary>
        protected static Save Reloaded()
        {
            SetStatic(typeof(Saver), "currentSave", null);
            return Saver.GetCurrenetSave();
        }

        /// <summary>The save as the file holds it once the writer thread has written what the condition asks for.</summary>
        protected static Save Written(Func<Save, bool> condition)
        {
            Save live = Saver.GetCurrenetSave();
            Save written = null;
            Host.RunUntil(() =>
            {
                written = Reloaded();
                SetStatic(typeof(Saver), "currentSave", live);
                return condition(written);
            }, 100000);
            return written;
        }

        /// <summary>An inactive root, to be filled and then registered as a prefab or activated.</summary>
        protected static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.SetActive(false);
            return go;
        }

        protected static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go;
        }

        protected static T Child<T>(string name, Transform parent) where T : Component
        {
            return Child(name, parent).AddComponent<T>();
        }

        protected static RectTransform Canvas()
        {
            var go = new GameObject("Canvas");
            go.AddComponent<Canvas>();
            return go.AddComponent<RectTransform>();
        }

        protected static void InstalledPackages(string packages)
        {
            Environment.SetEnvironmentVariable("ANDROID_INSTALLED_PACKAGES", packages);
        }
    }
}
