/*
 * Plays sound effects from one persistent object, which is created on demand from a Resources
 * prefab. Each configured SoundType maps to a container of clips, a layer and a priority. Awake
 * builds the audio sources once: one source for each ordinary layer, a pool of five for each layer
 * listed in layerSplit, and one extra source under key -1 for raw clips. Play checks the saved
 * "audio" setting, makes sure the instance exists and passes the request to PlaySound. PlaySound
 * picks a random clip from the container and plays it on the source that its layer owns.
 */
using System.Linq;
using Io.Helpers.SaveSystem;
using UnityEngine;

namespace Io.Sounds
{
    public class SoundManager : MonoBehaviour
    {
        [System.Serializable]
        private class AudioContainer
        {
            public SoundType type;
            public AudioClip[] clips;
            public int layer;
            public int priority;
        }

        /// <summary>
        /// Number of sources given to each layer listed in layerSplit; those layers cycle through
        /// the sources, so up to five sounds can overlap.
        /// </summary>
        private const int poolSize = 5;

        private static SoundManager soundManager;

        [SerializeField] private AudioContainer[] containers;
        [SerializeField] private int[] layerSplit;

        private System.Collections.Generic.Dictionary<int, AudioSource> sources;
        /// <summary>
        /// Holds the last container started on each ordinary layer, so the next request can be
        /// compared against its priority.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, AudioContainer> current;
        private System.Collections.Generic.Dictionary<SoundType, AudioContainer> dictContainers;
        private System.Collections.Generic.Dictionary<int, AudioSource[]> sourcesForLayers;
        /// <summary>
        /// Holds the next pool slot to use for each pooled layer.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, int> currentSourcesForLayers;

        private void Awake()
        {
            // The first instance to wake becomes the shared one and survives scene loads; any
            // later copy destroys itself before it creates any sources.
            if (soundManager == null || soundManager == this)
            {
                soundManager = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            sourcesForLayers = new System.Collections.Generic.Dictionary<int, AudioSource[]>();
            currentSourcesForLayers = new System.Collections.Generic.Dictionary<int, int>();
            sources = new System.Collections.Generic.Dictionary<int, AudioSource>();
            current = new System.Collections.Generic.Dictionary<int, AudioContainer>();
            dictContainers = new System.Collections.Generic.Dictionary<SoundType, AudioContainer>();


            for (int i = 0; i < containers.Length; i++)
            {
                // Dictionary.Add throws on a second container with the same type, so each
                // SoundType must appear only once.
                dictContainers.Add(containers[i].type, containers[i]);
                if (layerSplit.Contains(containers[i].layer))
                {
                    if (!sourcesForLayers.ContainsKey(containers[i].layer))
                    {
                        var sourcesArray = new AudioSource[poolSize];
                        for (int j = 0; j < poolSize; j++)
                        {
                            sourcesArray[j] = gameObject.AddComponent<AudioSource>();
                            sourcesArray[j].playOnAwake = false;
                            sourcesArray[j].loop = false;
                        }

                        currentSourcesForLayers[containers[i].layer] = 0;
                        sourcesForLayers[containers[i].layer] = sourcesArray;
                    }
                }
                else if (!sources.ContainsKey(containers[i].layer))
                {
                    AudioSource source;
                    source = gameObject.AddComponent<AudioSource>();
                    source.playOnAwake = false;
                    source.loop = false;

                    sources.Add(containers[i].layer, source);
                }
            }
            AudioSource emptySource = gameObject.AddComponent<AudioSource>();
            emptySource.playOnAwake = false;
            emptySource.loop = false;

            // Key -1 is kept for the clip-only overload and is added after the loop.
            sources.Add(-1, emptySource);
        }

        private void PlaySound(SoundType type)
        {
            var container = dictContainers[type];

            if (layerSplit.Contains(container.layer))
            {
                var srcs = sourcesForLayers[container.layer];
                var index = currentSourcesForLayers[container.layer];

                // Pooled layers use round robin: the stored index goes up after each use and is
                // set back to 0 when it reaches the pool size. The sixth call plays on source 0
                // again and stops whatever that source was still playing.
                if(index >= srcs.Length)
                {
                    currentSourcesForLayers[container.layer] = 0;
                    index = 0;
                }

                var src = srcs[index];

                currentSourcesForLayers[container.layer]++;

                src.Stop();
                // Random.Range with ints excludes the upper bound, so any clip in the array can be
                // picked; the container needs at least one clip.
                src.clip = container.clips[Random.Range(0, container.clips.Length)];
                src.Play();
            }
            else if (current.ContainsKey(container.layer))
            {
                if (!sources[container.layer].isPlaying)
                {
                    current[container.layer] = container;
                    PlayContainer(container);
                }
                else if (current[container.layer].priority <= container.priority)
                {
                    current[container.layer] = container;
                    PlayContainer(container);
                }
            }
            else
            {
                current.Add(container.layer, container);
                PlayContainer(container);
            }
        }

        private void PlaySound(AudioClip clip)
        {
            // All raw clips share this one source, so a new clip cuts off the one before it.
            var source = sources[-1];

            source.Stop();
            source.clip = clip;
            source.Play();
        }

        private void PlayContainer(AudioContainer container)
        {
            var source = sources[container.layer];

            source.Stop();
            source.clip = container.clips[Random.Range(0, container.clips.Length)];
            source.Play();
        }

        public static void Play(SoundType type)
        {
            // Nothing is created or played while the saved audio flag is off.
            if (Saver.GetPrefsBool("audio") == false)
                return;
            CheckExist().PlaySound(type);
        }

        public static void Play(AudioClip clip)
        {
            if (Saver.GetPrefsBool("audio") == false)
                return;
            CheckExist().PlaySound(clip);
        }

        private static SoundManager CheckExist()
        {
            // Instantiate runs the prefab's Awake, which registers the instance; the instance is
            // assigned again here and kept across scenes.
            if (soundManager == null)
            {
                soundManager = Instantiate(Resources.Load<GameObject>("SoundManager")).GetComponent<SoundManager>();
                DontDestroyOnLoad(soundManager.gameObject);
            }

            return soundManager;
        }
    }
}
