// The tests' side of the host: a fresh player for each test (engine, game statics, data folder), the local
// daytime server, and the small helpers that build what a scene or prefab would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract partial class GameTest
    {
        protected GameTest()
        {
            TestHost.Reset();
        }

        /// <summary>Creates an object as a scene holds it: its fields are set before Awake, then it is activated.</summary>
        protected static T Build<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }

            T component = go.AddComponent<T>();
            setup?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>An inactive object holding a UI component, for the fields of the object being built.</summary>
        protected static T Ui<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }

            return go.AddComponent<T>();
        }

        /// <summary>Sets a field the inspector would set, private ones too.</summary>
        protected static void Set(object target, string field, object value)
        {
            FindField(target.GetType(), field).SetValue(target, value);
        }

        protected static T Get<T>(object target, string field)
        {
            return (T)FindField(target.GetType(), field).GetValue(target);
        }

        protected static void SetStatic(Type type, string field, object value)
        {
            FindField(type, field).SetValue(null, value);
        }

        protected static T GetStatic<T>(Type type, string field)
        {
            return (T)FindField(type, field).GetValue(null);
        }

        protected static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        protected static string DataPath(string file)
        {
            return Path.Combine(Application.persistentDataPath, file);
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }

            throw new MissingFieldException(type.Name, name);
        }
    }

    public static class TestHost
    {
        private static readonly List<(FieldInfo field, object value, object contents)> statics = new List<(FieldInfo, object, object)>();
        private static readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        private static readonly Daytime.DaytimeServer daytime = new Daytime.DaytimeServer();
        private static bool ready;

        /// <summary>A fresh player: the engine reset, the game's statics back to their first values, an empty data folder.</summary>
        public static void Reset()
        {
            if (!ready)
            {
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
                Environment.SetEnvironmentVariable("DAYTIME_SERVER", "127.0.0.1:" + daytime.Start());
                Environment.SetEnvironmentVariable("WWW_LOOPBACK", null);
                Host.EchoLog = false;
                AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
                {
                    Directory.Delete(dataPath, true);
                    File.Delete(dataPath + "ArenasSettings.json");
                };
                Snapshot();
                ready = true;
            }

            StopSaveThread();
            Host.Reset();
            Restore();
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }

            Directory.CreateDirectory(dataPath);
            // The game keeps its arenas cache beside the data folder (persistentDataPath + "ArenasSettings.json").
            File.Delete(dataPath + "ArenasSettings.json");
        }

        private static IEnumerable<FieldInfo> StaticFields()
        {
            return typeof(GameLoader).Assembly.GetTypes()
                .Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral);
        }

        private static void Snapshot()
        {
            foreach (FieldInfo field in StaticFields())
            {
                object value = field.GetValue(null);
                statics.Add((field, value, Copy(value)));
            }
        }

        private static object Copy(object value)
        {
            switch (value)
            {
                case IDictionary dictionary:
                    return dictionary.Keys.Cast<object>().Select(k => new KeyValuePair<object, object>(k, dictionary[k])).ToList();
                case Array _:
                    return null;
                case IList list:
                    return list.Cast<object>().ToList();
                default:
                    return null;
            }
        }

        private static void Restore()
        {
            foreach ((FieldInfo field, object value, object contents) in statics)
            {
                if (!field.IsInitOnly)
                {
                    field.SetValue(null, value);
                }

                if (value is IDictionary dictionary)
                {
                    dictionary.Clear();
                    foreach (KeyValuePair<object, object> pair in (List<KeyValuePair<object, object>>)contents)
                    {
                        dictionary[pair.Key] = pair.Value;
                    }
                }
                else if (value is IList list && !(value is Array))
                {
                    list.Clear();
                    foreach (object item in (List<object>)contents)
                    {
                        list.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// The save system's writer thread of the last test is told to stop, as when the game closes. After a quit the
        /// game has let go of the thread, which ends on its own once woken: it is given a moment to.
        /// </summary>
        private static void StopSaveThread()
        {
            Type threadSaver = typeof(Io.Helpers.SaveSystem.Saver).Assembly.GetType("Io.Helpers.SaveSystem.ThreadSaver");
            var thread = (Thread)threadSaver.GetField("saveThread", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var handle = (AutoResetEvent)threadSaver.GetField("waitHandle", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            if (handle == null)
            {
                return;
            }

            threadSaver.GetField("stopThread", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            handle.Set();
            if (thread == null || (thread.ThreadState & ThreadState.Unstarted) != 0 || !thread.Join(2000))
            {
                Thread.Sleep(100);
            }
        }
    }
}
