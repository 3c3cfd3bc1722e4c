/*
 * Sends event and error reports as form posts from a hidden GameObject created on first use. Each
 * post carries the app version, device model, name and identifier, plus the caller's name and
 * text. It runs in a coroutine so callers never wait for the network.
 */
using UnityEngine;
using System.Collections;

namespace Io.Helpers
{
    public class ErrorSender : MonoBehaviour
    {
        static ErrorSender instance;

        /// <summary>
        /// DontDestroyOnLoad keeps the sender alive across scene loads, so posts already in flight
        /// are not cut off.
        /// </summary>
        static ErrorSender Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("Sender");
                    instance = go.AddComponent<ErrorSender>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        public static void SendInfo(string eventName, string info)
        {
            Instance.StartSendCor("https://docs.google.com/forms/d/e/YOUR_INFO_FORM_ID/formResponse", eventName, info);
        }

        public static void SendError(string type, string info)
        {
            Instance.StartSendCor("https://docs.google.com/forms/d/e/YOUR_ERROR_FORM_ID/formResponse", type, info);
        }

        void StartSendCor(string url, string eventName, string info)
        {
            StartCoroutine(SendReal(url, eventName, info));
        }

        /// <summary>
        /// Yields until the WWW request finishes and then ends without reading the response.
        /// </summary>
        IEnumerator SendReal(string url, string eventName, string info)
        {
            WWWForm form = new WWWForm();

            form.AddField("entry.1782152436", Application.version + ":Android");
            form.AddField("entry.1538548746", SystemInfo.deviceModel + " - " + SystemInfo.deviceName + " - " + SystemInfo.deviceUniqueIdentifier);// user id
            form.AddField("entry.1363643807", eventName);
            form.AddField("entry.274894185", info);

            WWW www = new WWW(url, form.data);
            yield return www;
        }
        protected static void GetVersionInfo()
        {
        }
    }
}
