/*
 * Plays one randomly chosen, looping music clip when the saved audio setting is on.
 */
using UnityEngine;
using Io.Helpers.SaveSystem;

namespace Io.Assets.Scripts.Sounds
{
    public class MusicManager : MonoBehaviour
    {
        public AudioClip[] clips;

        public AudioSource source;

        void Start()
        {
            if (!Saver.GetPrefsBool("audio"))
            {
                return;
            }

            // These defaults apply only to a created source; an assigned source keeps its own loop
            // and volume settings.
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.loop = true;
                source.volume = 0.5f;
            }

            // The upper bound is exclusive, so the index runs from 0 to Length-1, and clips must
            // not be empty.
            source.clip = clips[Random.Range(0, clips.Length)];
            source.Play();
        }
    }
}
