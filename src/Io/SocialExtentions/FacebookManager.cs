/*
 * Wraps the Facebook SDK for login, link sharing, app activation, event and purchase logging, and
 * opening the page to like. Each asynchronous call stores its caller's callback in a static slot
 * and sets the game's background mode to Long before the SDK takes over. The matching SDK callback
 * sets the mode back to Short and reports success or failure. The SDK is initialised lazily by
 * whichever of login or activation runs first, and isInitializing stops activation from starting a
 * second initialisation while one is pending.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using Io.Ads;
using Io.Assets.Scripts.Helpers;

namespace Io.SocialExtentions
{
    public static class FacebookManager
    {
        /// <summary>
        /// Only one pending callback per kind; a second login or share before the first returns
        /// replaces the earlier callback.
        /// </summary>
        private static Action<bool> onLoginAction;
        private static Action<bool> onShareAction;
        private static Action<bool> onInviteAction;

        private static bool isInitializing;

        public static void Init()
        {
            ActivateApp();
        }

        public static void LoggIn(Action<bool> onLogin)
        {
            if (FB.IsInitialized)
            {

                // When the user is already logged in, success is reported immediately without
                // changing the background mode.
                if (!FB.IsLoggedIn)
                {
                    GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Long;
                    onLoginAction = onLogin;
                    var perms = new List<string>() { "public_profile", "email", "user_friends" };
                    FB.LogInWithReadPermissions(perms, AuthCallback);
                }
                else
                {
                    onLogin(true);
                }
            }
            else
            {
                isInitializing = true;
                // Initialisation also activates the app and logs a launch event before continuing
                // with the same login steps as the initialised branch.
                FB.Init(() =>
                {
                    FB.ActivateApp();
                    FB.LogAppEvent("App launches");
                    isInitializing = false;
                    if (!FB.IsLoggedIn)
                    {
                        GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Long;
                        onLoginAction = onLogin;
                        var perms = new List<string>() { "public_profile", "email", "user_friends" };
                        FB.LogInWithReadPermissions(perms, AuthCallback);
                    }
                    else
                    {
                        onLogin(true);
                    }

                });
            }
        }

        public static void Share(Action<bool> onShare)
        {
            // Sharing requires an existing login; otherwise the callback gets false at once and no
            // dialog opens.
            if (FB.IsLoggedIn)
            {
                GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Long;
                onShareAction = onShare;
                FB.ShareLink(new Uri(GameSettings.Loaded.facebookSettings.applink), "Pixel Sword Fish io",
              "Pixel Swordfish.io is a game about cute creatures piercing each other." + Environment.NewLine + "Dash to your enemy and kill them!",
              new Uri(GameSettings.Loaded.facebookSettings.image),
              ShareCallback);
            }
            else
            {
                onShare(false);
            }
        }

        public static void ActivateApp()
        {
            // An initialisation already in progress activates the app itself when it finishes.
            if (isInitializing)
            {
                return;
            }


            if (FB.IsInitialized)
            {
               FB.ActivateApp();
            }
            else
            {
                isInitializing = true;
                FB.Init(() =>
                {
                    FB.ActivateApp();
                    FB.LogAppEvent("App launches");
                    isInitializing = false;
                });
            }

        }



        public static void LogEvent(string eventName, float? value, Dictionary<string, object> parameters)
        {
            // Events logged before the SDK is initialised are dropped, not queued.
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(eventName, value, parameters);
            }
        }

        public static void LogPurchase(float cost, string currensy, string productId, bool restore=false)
        {

            // The product id and restore flag are sent along as event parameters.
            FB.LogPurchase(cost, currensy, new Dictionary<string, object>() {

                {"Product", productId}, {"Restore", restore}});
        }

        public static void Like()
        {
            // Opens likeId when the Facebook Android app package has a launch intent, and the web
            // likeUrl otherwise.
            var isInstalled = InstalledApplication.IsAppInstalled("com.facebook.katana");
            if (isInstalled)
            {
                Application.OpenURL(GameSettings.Loaded.facebookSettings.likeId);
            }
            else
            {
                Application.OpenURL(GameSettings.Loaded.facebookSettings.likeUrl);
            }
        }


            private static void ShareCallback(IShareResult result)
    {
        Debug.Log(result.PostId);
        Debug.Log(result.Cancelled);
        Debug.Log(result.Error);
        Debug.Log(result.RawResult);

        GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Short;

        if (onShareAction != null)
        {
            // Success means not cancelled and an empty or null error string.
            if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
            {
                onShareAction(true);
            }
            else
            {
                onShareAction(false);
            }
        }
    }

        #region Login / Logout
        private static void AuthCallback(ILoginResult result)
        {
            
            GameManager.BackgroundMode = GameManager.BackgroundWorkMode.Short;
            if (onLoginAction != null)
            {
                // A login counts as successful only when it is not cancelled, has no error, and
                // the SDK then reports a logged-in user.
                if (result.Cancelled || result.Error != null)
                {
                    onLoginAction(false);
                    return;
                }
                if (FB.IsLoggedIn)
                {
                    onLoginAction(true);
                }
                else
                {
                    onLoginAction(false);
                }
            }
        }
        #endregion Login / Logout
    }
}
