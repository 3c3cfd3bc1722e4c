/*
 * Keeps one instance alive across scene loads and turns a text result into a success flag for the
 * stored callback.
 */
using System;
using UnityEngine;
using Io.Ads;

namespace Io.SocialExtentions
{
    public class MassangerController : MonoBehaviour
    {
        private const string sucsessString = "Sent";

        private static MassangerController instance;

        private static Action<bool> onSended = (a) => { };

        public static bool CanSend
        {
            get
            {
                // Always false, whatever the state.
                return false;
            }
        }

        void Start()
        {
            if (instance != null)
            {
                // Only the duplicate component is destroyed; its GameObject stays.
                Destroy(this);
                return;
            }

            DontDestroyOnLoad(gameObject);
            instance = this;
        }

        public static void SendMessage(Action<bool> onSendedMsg)
        {
            if (instance == null)
            {
                return;
            }
        }

        public void OnSendMessage(string resultText)
        {
            // Only the exact text "Sent" counts as success; any other result, including a
            // differently cased one, reports false.
            if (resultText.Equals(sucsessString) && onSended != null)
            {
                onSended(true);
            }
            else if (onSended != null)
            {
                onSended(false);
            }
        }
    }
}
