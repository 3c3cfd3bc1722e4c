/*
 * Keeps a static registry of UI animation objects by key, so other code can show one by key,
 * optionally with a sound, and get a callback when it stops. Each instance registers itself in
 * Start and hides; Play activates it and stores the callback; Stop runs the callback and hides it;
 * Kill and OnDestroy remove the entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Io.UI
{
    public class AnimationUI : MonoBehaviour
    {
        static Dictionary<string, AnimationUI> allAnimationUis = new Dictionary<string, AnimationUI>();

        [SerializeField] string key;
        [SerializeField] bool play = true;
        [SerializeField] Sounds.SoundType soundType = Sounds.SoundType.OnRevenge;

        System.Action onEnd;

        void Start()
        {
            // A later instance whose key is already taken destroys itself, so the first one stays
            // the one Play finds.
            if (allAnimationUis.ContainsKey(key) && allAnimationUis[key] != this)
            {
                Destroy(gameObject);
                return;
            }

            allAnimationUis.Add(key, this);
            gameObject.SetActive(false);
        }

        public static void Play(string key, System.Action onEnd = null)
        {
            // With no registered key, onEnd still runs at once, so callers waiting on it carry on.
            if (allAnimationUis.ContainsKey(key))
                allAnimationUis[key].InternalPlay(onEnd);
            else if (onEnd != null)
                onEnd();
        }

        public static void Kill(string key)
        {
            if (allAnimationUis.ContainsKey(key))
            {
                // Unregistered at once, as Destroy waits for the end of the frame.
                Destroy(allAnimationUis[key].gameObject);
                allAnimationUis.Remove(key);
            }
        }

        public void InternalPlay(System.Action onEnd)
        {
            if (play)
                Sounds.SoundManager.Play(soundType);

            // A second Play before Stop replaces the earlier callback, which then never runs.
            this.onEnd = onEnd;
            gameObject.SetActive(true);
        }

        public void Stop()
        {
            // onEnd is cleared before it runs, so a later Stop without a new Play does not call it
            // again.
            var end = onEnd;
            onEnd = null;
            if (end != null)
                end();

            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // Only an entry still pointing to this instance is removed, so a destroyed duplicate
            // leaves the original registered.
            if (allAnimationUis.ContainsKey(key) && allAnimationUis[key] == this)
                allAnimationUis.Remove(key);
        }
    }
}
