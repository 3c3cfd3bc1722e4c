/*
 * Signs in to Firebase anonymously when the component starts and keeps the root database reference
 * in a static field. It also holds writers that push game settings, packs, character prices,
 * in-app prices and arena settings under Android/version/node. Every writer depends on that static
 * reference, which is set only once sign-in succeeds, so none of them can run before Authorize's
 * continuation has completed. Most writers send an empty value first and the real JSON second. The
 * copy helpers chain the second write on the first, so the copied data is the last value written.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Io.Ads;
using Io.Assets.Scripts.Helpers;
using System.Linq;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;
using System;
using System.Threading.Tasks;
using Io.Ads.Packages;
using Io.Player;

public class SaveDataBase : MonoBehaviour
{
    /// <summary>
    /// Suffix appended to the version key, so the same build number can be written to separate
    /// database nodes.
    /// </summary>
    public string alternative;

    public static DatabaseReference reference;

    /// <summary>
    /// Static, so the first instance to start fixes the version for every later instance and scene
    /// load.
    /// </summary>
    private static string version;

    private IEnumerator Start()
    {
        if (version == null)
        {
            version = "168" + alternative;
        }

        Authorize();
        // Waits ten unscaled seconds and then turns the camera background green, whether or not
        // sign-in has finished by then.
        yield return new WaitForSecondsRealtime(10f);
        Camera.main.backgroundColor = Color.green;
    }

    private static void SaveSettings()
    {
        reference.Child("Android").Child(version).Child("GameSettings").SetRawJsonValueAsync(JsonUtility.ToJson(new GameSettings()));
    }

    private static void SavePacks()
    {
        var pack = PackCollector.Create();
        reference.Child("Android").Child(version).Child("PackCollection").SetRawJsonValueAsync(string.Empty);
        reference.Child("Android").Child(version).Child("PackCollection").SetRawJsonValueAsync(JsonUtility.ToJson(pack));
    }


    /// <summary>
    /// Copies the whole ArenasSettings node from one version key to another, ignoring the version
    /// field.
    /// </summary>
    private static void CreateFromTo(string from, string to)
    {
        var task = reference.Child("Android").Child(from).Child("ArenasSettings").GetValueAsync();

        task.ContinueWith((readTask) =>
        {
            // Writing the source JSON inside the clear's continuation makes it the last value the
            // target node receives.
            reference.Child("Android").Child(to).Child("ArenasSettings").SetRawJsonValueAsync(string.Empty).ContinueWithOnMainThread(clearTask =>
           {
               reference.Child("Android").Child(to).Child("ArenasSettings").SetRawJsonValueAsync(readTask.Result.GetRawJsonValue());
               Camera.main.backgroundColor = Color.green;
           });
        });
    }

    /// <summary>
    /// Copies one child of the current version's ArenasSettings to another child, leaving the other
    /// children untouched.
    /// </summary>
    private static void CreateModFromTo(string from, string to)
    {
        var task = reference.Child("Android").Child(version).Child("ArenasSettings").Child(from).GetValueAsync();

        task.ContinueWith((readTask) =>
        {
            reference.Child("Android").Child(version).Child("ArenasSettings").Child(to).SetRawJsonValueAsync(string.Empty).ContinueWithOnMainThread(clearTask =>
           {
               reference.Child("Android").Child(version).Child("ArenasSettings").Child(to).SetRawJsonValueAsync(readTask.Result.GetRawJsonValue());
               Camera.main.backgroundColor = Color.green;
           });
        });
    }

    private static void SaveCharacterPrices()
    {
        var costs = new CharacterDatabase.Costs();
        var data = CharacterDatabase.Database;
        // One Cost per character, in the same order, pairing each character's internalId with its
        // cost.
        costs.cost = new CharacterDatabase.Costs.Cost[data.characters.Length];

        for (int i = 0; i < costs.cost.Length; i++)
        {
            costs.cost[i] = new CharacterDatabase.Costs.Cost
            {
                id = data.characters[i].internalId,
                cost = data.characters[i].cost,
            };
        }

        reference.Child("Android").Child(version).Child("CharacterPrices").SetRawJsonValueAsync(string.Empty);
        reference.Child("Android").Child(version).Child("CharacterPrices").SetRawJsonValueAsync(JsonUtility.ToJson(costs));
    }


    private static void Authorize()
    {
        FirebaseAuth auth = FirebaseAuth.DefaultInstance;
        auth.SignInAnonymouslyAsync().ContinueWith((Task<FirebaseUser> task) =>
        {
            if (task.IsCanceled)
            {
                Debug.LogError("SignInAnonymouslyAsync was canceled.");
                return;
            }
            if (task.IsFaulted)
            {
                Debug.LogError("SignInAnonymouslyAsync encountered an error: " + task.Exception);
                return;
            }

            FirebaseUser newUser = task.Result;
            // Set only on successful sign-in; on cancel or fault it stays null, and every writer
            // above would throw when it dereferences it.
            reference = FirebaseDatabase.DefaultInstance.RootReference;
        });
    }

    private static void SaveInApPrices()
    {
        var prices = InAppPurchasingManager.Costs;
        reference.Child("Android").Child(version).Child("InAppPrices").SetRawJsonValueAsync(string.Empty);
        reference.Child("Android").Child(version).Child("InAppPrices").SetRawJsonValueAsync(JsonUtility.ToJson(prices));
    }

    private static void SaveRes()
    {
        reference.Child("Android").Child(version).Child("ArenasSettings").SetRawJsonValueAsync(string.Empty);
        reference.Child("Android").Child(version).Child("ArenasSettings").SetRawJsonValueAsync(File.ReadAllText(Application.streamingAssetsPath + "/ArenasSettings.json"));
    }
}
