/*
 * Asks the Android package manager of the current Unity activity for a launch intent for the given
 * package, and treats any returned intent as proof the app is installed.
 */
using System;
using UnityEngine;

namespace Io.SocialExtentions
{
    public class InstalledApplication
    {

        public static bool IsAppInstalled(string bundleID)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");

            AndroidJavaObject launchIntent = null;
            try
            {
                //if the app is installed, no errors. Else, doesn't get past next line
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
            }
            catch (Exception)
            {
            }

            // A null intent and a Java exception from the call both count as not installed.
            if (launchIntent == null)
                return false;

            return true;
        }
    }
}
