/*
 * Keeps a single pool of StarObject instances as children of one persistent object. Current finds
 * the pool or creates one. Awake keeps only the first instance, carries it across scene loads, and
 * on every load releases any star child still active. InitStars takes stars from the idle queue or
 * builds new ones and tracks them in activeStars; Release reverses this.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace Io.Assets.Scripts.Props
{
    public class StarPool : MonoBehaviour
    {
        private static StarPool current;

        /// <summary>
        /// Number of stars prebuilt in Awake; a pool created by Current keeps the default 0 and
        /// builds every star on demand.
        /// </summary>
        [SerializeField] private int poolSize;
        private Queue<StarObject> nonActiveStars;
        public List<StarObject> activeStars = new List<StarObject>();

        public class WeaponHolder
        {
            public GameObject gameObject;
            public Transform transform;
            public SpriteRenderer renderer;
        }

        
        /// <summary>
        /// AddComponent runs Awake immediately, so a pool created here is registered and has its
        /// queue before it is returned.
        /// </summary>
        public static StarPool Current
        {
            get
            {
                if (current == null)
                {
                    current = FindObjectOfType<StarPool>();
                    if (current == null)
                    {
                        var go = new GameObject("StarPool");
                        current = go.AddComponent<StarPool>();
                    }
                }

                return current;
            }
        }

        private void Awake()
        {
            if (current != null && current != this)
            {
                // A second pool removes its own GameObject, leaving current unchanged.
                Destroy(gameObject);
                return;
            }

            current = this;
            DontDestroyOnLoad(this);
            // Stars are children of the pool, so walking the children finds every live star left
            // over from the previous scene.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).gameObject.activeSelf)
                    {
                        Release(transform.GetChild(i).gameObject.GetComponent<StarObject>());
                    }
                }
            };
            CreatePool();
        }

        /// <summary>
        /// Every star starts at from; each Init picks its own random scatter. A count of zero or
        /// less adds nothing.
        /// </summary>
        public void InitStars(Vector2 from, int count)
        {
            for (int i = 0; i < count; i++)
            {
                StarObject targetStar = null;
                if (nonActiveStars.Count == 0)
                {
                    targetStar = CreateNew();
                }
                else
                {
                    targetStar = nonActiveStars.Dequeue();
                }

                // Activated before Init so the star is live when its position and visibility are
                // set.
                targetStar.gameObject.SetActive(true);
                targetStar.Init(from);
                activeStars.Add(targetStar);
            }
        }


        /// <summary>
        /// Releases the instance and setup it for next using.
        /// </summary>
        /// <param name="released">Star.</param>
        public void Release(StarObject released)
        {
            // Deactivates the star, returns it to the idle queue and drops it from activeStars.
            released.gameObject.SetActive(false);
            nonActiveStars.Enqueue(released);
            activeStars.Remove(released);
        }

        /// <summary>
        /// Create star pool with defauld pool size.
        /// </summary>
        private void CreatePool()
        {
            nonActiveStars = new Queue<StarObject>();
            for (int i = 0; i < poolSize; i++)
            {
                nonActiveStars.Enqueue(CreateNew());
            }
        }

        /// <summary>
        /// Creates new star instance and returns it.
        /// </summary>
        /// <returns>Created star instance.</returns>
        private StarObject CreateNew()
        {
            // Loads the prefab from Resources and parents it to the pool, so the scene-load
            // handler can find it among the children.
            var star = Instantiate(Resources.Load<GameObject>("Prefabs/Props/Star"), transform);
            star.SetActive(false);
            return star.GetComponent<StarObject>();
        }
    }
}
