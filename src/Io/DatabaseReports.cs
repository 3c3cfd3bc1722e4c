/*
 * Signs in to Firebase anonymously and reads configuration from the Realtime Database under
 * Android, then a version key, then a named node. Awake waits for FirebaseController to be ready;
 * ConnectToDatabase sets the version once and destroys any extra object once a reference exists.
 * On sign-in success the static reference is set, game settings and scores load and OnReady fires,
 * and then costs, arenas and prices load from the database; on cancel or failure those three load
 * from local files instead. Each Get method returns null while unconnected, else a task that
 * parses the node's raw JSON with JsonUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;
using Io.Ads;
using Io.Ads.Packages;
using Io.Assets.Scripts.Ads;
using Io.Assets.Scripts.Helpers;
using Io.Location;
using Io.Player;
using UnityEngine;

namespace Io
{
    public class DatabaseReports : MonoBehaviour
    {
        /// <summary>
        /// Starts with an empty handler so raising it with no subscribers does not throw.
        /// </summary>
        public static event Action OnReady = () => {  };
        /// <summary>
        /// Null until sign-in succeeds; IsReady and every Get method check it.
        /// </summary>
        public static DatabaseReference reference;
        static Dictionary<int, long> scores;
        static Dictionary<int, int> results;
        private static int maxLevel;
        /// <summary>
        /// Path segment under Android for every node read here.
        /// </summary>
        private static string version;

        public static bool IsReady { get { return reference != null; } }

        public static DatabaseReference Arenas
        {
            // Read only after IsReady is true, since reference is null before that.
            get { return reference.Child("Android").Child(version).Child("ArenasSettings"); }
        }

        private void Awake()
        {
            if (FirebaseController.Instance.IsReady)
            {
                ConnectToDatabase();
            }
            else
            {
                FirebaseController.Instance.OnReady += ConnectToDatabase;
            }
	
        }

        private void ConnectToDatabase()
        {
            if (version == null)
            {
                // The alternative config suffix makes each configuration read its own subtree.
                version = "168" + InstantSettings.CurrentSettings.alternativeConfig;
            }

            // Once a reference exists, any later instance destroys itself instead of signing in
            // again.
            if (reference != null)
            {
                Destroy(gameObject);
                return;
            }

            Authorize();
        }

        static void Authorize()
        {
            FirebaseAuth auth = FirebaseAuth.DefaultInstance;

            // The continuation runs on the main thread, as the loads below read Unity's data path
            // and raise events to scripts.
            auth.SignInAnonymouslyAsync().ContinueWithOnMainThread(task => {
                // Cancel and failure both load arena settings, character costs and in-app prices
                // from files; game settings and scores are not loaded and OnReady is not raised.
                if (task.IsCanceled)
                {
                    Debug.Log("Firebase - autorize canceled");
                    ArenasSettings.Load();
                    CharacterDatabase.LoadCostsFromFile();
                    InAppPurchasingManager.current.LoadFromFile();
                    Debug.LogError("SignInAnonymouslyAsync was canceled.");
                    return;
                }

                if (task.IsFaulted)
                {
                    Debug.Log("Autorize faild - " +task.Exception);

                    ArenasSettings.Load();
                    CharacterDatabase.LoadCostsFromFile();
                    InAppPurchasingManager.current.LoadFromFile();
                    return;
                }

                Firebase.Auth.FirebaseUser user = task.Result;
                // Assigned first, so Get methods called from the loads below no longer return
                // null.
                reference = FirebaseDatabase.DefaultInstance.RootReference;
                GameSettings.Load();
                ScoreManager.GetScores();
                // Raised before costs, arenas and prices are requested, so subscribers cannot rely
                // on those being loaded.
                OnReady();
                
                CharacterDatabase.LoadCosts();
                ArenasSettings.LoadAsync();
                InAppPurchasingManager.current.LoadPrices();

            });
        }

        public static Task<CharacterDatabase.Costs> GetCharacterPricesAsync()
	    {
	
	        if (reference == null)
	            return null;
	        // The catch covers only exceptions thrown while building the request; a failed fetch
	        // surfaces through the returned task, when result.Result is read inside the
	        // continuation.
	        try
	        {
	            return reference.Child("Android").Child(version).Child("CharacterPrices").GetValueAsync().ContinueWith(result =>
	            {
	                // Fields missing from the stored JSON keep their default values in Costs.
	                return JsonUtility.FromJson<CharacterDatabase.Costs>(result.Result.GetRawJsonValue());
	            });
	           
	        }
	        catch (Exception e)
	        {
	            Debug.LogException(e);
	        }

	        return null;
	
	    }
	
	    /// <summary>
	    /// Same pattern as GetCharacterPricesAsync, reading the InAppPrices node.
	    /// </summary>
	    public static Task<InAppPurchasingManager.Prices> GetInAppPricesAsync()
	    {
	
	        if (reference == null)
	            return null;
	        try
	        {
	            return reference.Child("Android").Child(version).Child("InAppPrices").GetValueAsync().ContinueWith(result =>
	            {
	                return JsonUtility.FromJson<InAppPurchasingManager.Prices>(result.Result.GetRawJsonValue());
	            });
	        }
	        catch (Exception e)
	        {
	            Debug.LogException(e);
	        }

	        return null;
	
	    }
	    /// <summary>
	    /// Reads the node given by Arenas.
	    /// </summary>
	    public static Task<ArenasSettings> GetArenasAsync()
	    {
	        if (reference == null)
	            return null;
	        try
	        {
	            return Arenas.GetValueAsync().ContinueWith(result =>
	            {
	                return JsonUtility.FromJson<ArenasSettings>(result.Result.GetRawJsonValue());
	            });
	
	           
	        }
	        catch (Exception e)
	        {

	            Debug.LogException(e);
	        }

	        return null;
	
	    }
	
	    /// <summary>
	    /// Reads the PackCollection node.
	    /// </summary>
	    public static Task<PackCollector> GetPacks()
	    {
	
	        if (reference == null)
	            return null;
	        try
	        {
	            return reference.Child("Android").Child(version).Child("PackCollection").GetValueAsync().ContinueWith(result =>
	            { return JsonUtility.FromJson<PackCollector>(result.Result.GetRawJsonValue()); });
	        }
	        catch (Exception e)
	        {
	            Debug.LogException(e);
	        }
	
	        return null;
	
	    }
		
		/// <summary>
		/// Reads the GameSettings node.
		/// </summary>
		public static Task<GameSettings> GetGameSettings()
		{
		
		    if (reference == null)
		        return null;
		    try
		    {
		        return reference.Child("Android").Child(version).Child("GameSettings").GetValueAsync().ContinueWith(result =>
		        { return JsonUtility.FromJson<GameSettings>(result.Result.GetRawJsonValue()); });
		    }
		    catch (Exception e)
		    {
		        Debug.LogException(e);
		    }
		
		    return null;
		
		}

		private void OnDestroy()
		{
			// Both checks are needed because Max throws on an empty sequence.
			if (results == null)
				return;

			if (results.Count==0)
				return;
			var maxKey = results.Max(t => t.Key);


		}


	        }
}
