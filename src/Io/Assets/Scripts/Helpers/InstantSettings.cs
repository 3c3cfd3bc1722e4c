/*
 * Keeps a remotely controlled settings object. The constructor restores the last snapshot from a
 * JSON file in persistent data, or uses defaults, then fetches Firebase Remote Config as soon as
 * FirebaseController is ready. A successful fetch is activated, its values are copied into the
 * live settings, and a snapshot is written back to the same file for the next start.
 * CurrentSettings or Load create the single instance lazily, and failures during setup or reading
 * fall back to default settings.
 */
using Io.Assets.Scripts.Ads;
using System;
using System.IO;
using Firebase.Extensions;
using UnityEngine;

namespace Io.Assets.Scripts.Helpers
{
    public class InstantSettings
    {
        public static InstantSettings instance;
        bool isLoaded = false;
        [Serializable]
        public class Settings
        {
            [SerializeField]
            public int videoAdsType;
            [SerializeField]
            public string[] disableCharacters = new[] { "46", "5", "6", "12", "25", "35", "45", "47" };
            [SerializeField]
            public string alternativeConfig = string.Empty;
            /// <summary>
            /// The getter always returns false and the setter discards its value, so assigning the
            /// remote value changes nothing callers read; JsonUtility serializes fields, not
            /// properties, so it never reaches the file either.
            /// </summary>
            [SerializeField]
            public bool socialWorksWithFakeTime
            {
                get
                {
                    return false;
                }
                set
                {

                }
            }
            [SerializeField]
            public bool alterAudioForAdMob = false;
        }

        public Settings currentSettings;

        /// <summary>
        /// Never returns null: it creates the instance, which starts the file read and Firebase
        /// hookup, and fills in defaults if currentSettings is missing.
        /// </summary>
        public static Settings CurrentSettings
        {
            get
            {
                if (instance == null)
                {
                    instance = new InstantSettings();
                }
                if (instance.currentSettings == null)
                {
                    instance.currentSettings = new Settings();
                }
                return instance.currentSettings;
            }
        }

        /// <summary>
        /// Any exception from the file read, JSON parse or Firebase hookup leaves default settings
        /// in place.
        /// </summary>
        public InstantSettings()
        {
            try
            {
                if (File.Exists(Application.persistentDataPath + "/InstanteSettings.json"))
                {
                    currentSettings = JsonUtility.FromJson<Settings>(File.ReadAllText(Application.persistentDataPath + "/InstanteSettings.json"));
                }
                else
                {
                    currentSettings = new Settings();
                }

                if (FirebaseController.Instance.IsReady)
                {
                    OnFirebaseReady();
                }
                else
                {
                    FirebaseController.Instance.OnReady += OnFirebaseReady;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to init Remove Config" + ex);
                currentSettings = new Settings();
            }
        }



        /// <summary>
        /// Builds the instance only if none exists, so repeated calls add no extra OnReady handlers
        /// or fetches.
        /// </summary>
        public static void Load()
        {
            if (instance == null)
            {
                instance = new InstantSettings();

            }
        }

        /// <summary>
        /// Fetches with a one-hour cache expiration, so a recent cached result may stand in for a
        /// network call; any last fetch status other than success returns without touching the
        /// settings.
        /// </summary>
        void OnFirebaseReady()
        {

            Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(1)).ContinueWithOnMainThread(task =>
            {
                if (task.IsCompleted)
                {
                    var info = Firebase.RemoteConfig.FirebaseRemoteConfig.Info;
                    if (info.LastFetchStatus == Firebase.RemoteConfig.LastFetchStatus.Success)
                    {
                        Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
                    }
                    else
                    {
                        return;
                    }
                    isLoaded = true;
                    try
                    {
                        var newSettings = new Settings()
                        {
                            videoAdsType = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("videoAdsType").LongValue,
                            disableCharacters = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("disableCharacters").StringValue.Split(','),
                            alternativeConfig = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("alternativeConfig").StringValue,
                            socialWorksWithFakeTime = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("socialWorksWithFakeTime").BooleanValue,
                            alterAudioForAdMob = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("alterAudioForAdMob").BooleanValue,
                        };
                        // currentSettings takes the same array object, so the trimming below also
                        // applies to the live settings.
                        currentSettings.disableCharacters = newSettings.disableCharacters;
                        currentSettings.alternativeConfig = newSettings.alternativeConfig;
                        currentSettings.socialWorksWithFakeTime = newSettings.socialWorksWithFakeTime;
                        currentSettings.alterAudioForAdMob = newSettings.alterAudioForAdMob;

                        // Trim drops whitespace around each id, so a remote value "5, 6" yields
                        // "5" and "6".
                        for (int i = 0; i < newSettings.disableCharacters.Length; i++)
                        {
                            newSettings.disableCharacters[i] = newSettings.disableCharacters[i].Trim();
                        }

                        File.WriteAllText(Application.persistentDataPath + "/InstanteSettings.json", JsonUtility.ToJson(newSettings));
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to load Remove Config " + ex);
                        // A failure while reading or saving replaces the live settings with
                        // defaults.
                        currentSettings = new Settings();
                    }
                }


            });
        }
    }
}
