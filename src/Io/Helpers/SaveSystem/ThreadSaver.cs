/*
 * Writes the current Save to disk and to the cloud service, mostly from one background thread.
 * SaveToFile records which save to write, then either wakes that thread through an AutoResetEvent
 * or writes at once on the caller's thread. SaveAndStop ends the loop with a final synchronous
 * write. saveLock guards the currentSave reference during serialization. writeLock guards the
 * file, and Saver also takes it while reading.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Io.Helpers.SaveSystem.CloudSave;
using Io.Helpers.SaveSystem.Data;
using UnityEngine;

namespace Io.Helpers.SaveSystem
{
    class ThreadSaver
    {
        public static readonly object writeLock = new object();
        private static readonly object saveLock = new object();

        private static Thread saveThread;

        /// <summary>
        /// Volatile so the loop sees SaveAndStop's request without a lock. Nothing resets it, so a
        /// thread started after SaveAndStop makes one pass and exits.
        /// </summary>
        private static volatile bool stopThread = false;
        private static AutoResetEvent waitHandle;

        private static Save currentSave;

        private static ICloudSave cloudSave;

        public static void InitCloudSave(ICloudSave cloudSaveService)
        {
            cloudSave = cloudSaveService;
        }

        /// <summary>
        /// Swaps in the save under saveLock only when a different object arrives, then makes sure a
        /// writer thread exists. A forced save writes and pushes to the cloud here; otherwise the
        /// thread is signaled. If anything throws, the error is logged and the save is written
        /// synchronously instead.
        /// </summary>
        public static void SaveToFile(Save save, bool froceToSaveRightNow = false)
        {
            if (save == null)
                return;
            try
            {
                if (!ReferenceEquals(currentSave, save))
                {
                    lock (saveLock)
                    {
                        currentSave = save;
                    }
                }

                CheckThread();

                if (froceToSaveRightNow)
                {
                    InternalSave();
                    if (cloudSave != null)
                    {
                        cloudSave.SaveNewSave(currentSave, true);
                    }
                }
                else
                {
                    waitHandle.Set();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                currentSave = save;
                InternalSave();
            }
        }

        /// <summary>
        /// Sets stopThread and wakes the thread so its loop ends. The final file write and cloud
        /// push happen here on the caller's thread rather than on the background one.
        /// </summary>
        public static void SaveAndStop(Save save)
        {
            if (save == null)
                return;

            currentSave = save;
            stopThread = true;
            if (waitHandle != null)
            {
                waitHandle.Set();
            }

            saveThread = null;
            InternalSave();
            if (cloudSave != null)
            {
                cloudSave.SaveNewSave(currentSave, false);
            }
        }

        /// <summary>
        /// Starts a new writer when none is running. The event starts signaled, so the new thread
        /// saves, passes its first WaitOne at once, and saves again before it blocks.
        /// </summary>
        private static void CheckThread()
        {
            if (saveThread == null || !IsThreadAlive())
            {
                waitHandle = new AutoResetEvent(true);
                saveThread = new Thread(ThreadDoWork);
                saveThread.Start();
            }
        }

        /// <summary>
        /// Only the exact states Running, WaitSleepJoin and Background count as alive. ThreadState
        /// is a flag set, so any combined value falls to default and counts as not alive, which
        /// makes CheckThread start a new thread.
        /// </summary>
        private static bool IsThreadAlive()
        {
            if (!saveThread.IsAlive)
            {
                return false;
            }

            switch (saveThread.ThreadState)
            {
                default:
                    return false;
                case ThreadState.Running:
                case ThreadState.WaitSleepJoin:
                case ThreadState.Background:
                    return true;
                case ThreadState.Suspended:
                case ThreadState.AbortRequested:
                case ThreadState.Unstarted:
                case ThreadState.Aborted:
                case ThreadState.StopRequested:
                case ThreadState.Stopped:
                case ThreadState.SuspendRequested:
                    return false;
            }
            
        }

        /// <summary>
        /// Each wake writes the file and then pushes to the cloud. Several signals before one wake
        /// collapse into a single save of whatever currentSave holds at that moment.
        /// </summary>
        private static void ThreadDoWork()
        {
            do
            {
                InternalSave();
                if (cloudSave != null)
                {
                    cloudSave.SaveNewSave(currentSave, false);
                }
                waitHandle.WaitOne();
            } while (!stopThread);
        }

        /// <summary>
        /// Serializes under saveLock so SaveToFile cannot swap the reference mid-serialization. A
        /// failed serialization skips the write and returns false.
        /// </summary>
        private static bool InternalSave()
        {
            bool success;
            byte[] data;
            lock (saveLock)
            {
                data = SaveSerializer.GetSerizalizedSave(currentSave, out success);
            }
            if (success) return WriteToFile(data);
            return false;
        }

        /// <summary>
        /// FileMode.Create truncates the file before writing. A disk-full IOException is detected
        /// from its message text. In that case ArenasSettings.json at that path is deleted if it
        /// exists and the write is retried once; recurcive set to false stops further retries.
        /// Other failures return false.
        /// </summary>
        private static bool WriteToFile(byte[] bytes, bool recurcive = true)
        {
            bool success = false;
            lock (writeLock)
            {
                try
                {
                    using (var stream = new FileStream(Saver.SavePath, FileMode.Create, FileAccess.Write, FileShare.Read,
                    4096, FileOptions.None))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Faild to write save to file(recurcive = " + recurcive + ") - " + ex.Message);
                    if (ex is IOException && ex.Message.Contains("full") && ex.Message.ToLower().Contains("disk") && File.Exists(Application.persistentDataPath + "ArenasSettings.json"))
                    {
                        File.Delete(Application.persistentDataPath + "ArenasSettings.json");
                        if (recurcive)
                        {
                            return WriteToFile(bytes, false);
                        }
                        return false;
                    }
                }
            }

            return success;
        }
    }
}
