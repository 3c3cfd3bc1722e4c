/*
 * Converts a level into a weapon length and keeps a reusable pool of sprite objects for weapon
 * segments. WeaponHelper precomputes lengths for levels 0 to 38 once, extends them past 38 by one
 * step per five levels, caps them by the loaded game settings, and can map a length back to a
 * level. WeaponPool is a lazily found or created singleton kept across scene loads; it hands out
 * inactive holders from a queue, creates new ones when the queue is empty, and takes them back on
 * Release.
 */
using System.Collections.Generic;
using Io.Location.Arenas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Io.Player
{
    public static class WeaponHelper
    {
        /// <summary>
        /// Maps a level to its cumulative length, with keys 0 to 38 only; any other key throws from
        /// the indexer.
        /// </summary>
        private static Dictionary<int, int> weaponLenght;

        /// <summary>
        /// Length rises by one at each listed level, so levels 0, 1, 2, 3, 4 give 0, 1, 2, 2, 3,
        /// and level 38 reaches 13 after all thirteen steps.
        /// </summary>
        static WeaponHelper()
        {
            weaponLenght = new Dictionary<int, int>();
            var lenght = 0;
            for (int i = 0; i <= 38; i++)
            {
                switch (i)
                {
                    case 1:
                    case 2:
                    case 4:
                    case 6:
                    case 8:
                    case 11:
                    case 14:
                    case 17:
                    case 21:
                    case 25:
                    case 29:
                    case 33:
                    case 38:
                        lenght++;
                        break;
                }

                weaponLenght.Add(i, lenght);
            }
        }

        /// <summary>
        /// Past 38 the length grows by one per full five levels: level 48 gives 13 + 2 = 15, while
        /// level 42 stays 13. Levels below 0 are not in the table and throw KeyNotFoundException.
        /// </summary>
        public static int GetCurrentLenght(int level)
        {
            int lenght;
            if (level > 38)
            {
                var additionalMutiper = (level - 38) / 5;
                lenght = weaponLenght[38] + additionalMutiper;
            }
            else
            {
                lenght = weaponLenght[level];
            }

            // The result never exceeds maxNoseLenght from the loaded settings.
            if (lenght > Io.Assets.Scripts.Helpers.GameSettings.Loaded.maxNoseLenght)
                return Io.Assets.Scripts.Helpers.GameSettings.Loaded.maxNoseLenght;

            return lenght;
        }

        /// <summary>
        /// Outside Duel mode the saved start level is added first, and the player's length is
        /// further capped at 15.
        /// </summary>
        public static int GetCurrentLenghtForPlayer(int level)
        {
            if (ArenaHelper.currentMode != Mode.Duel)
            {
                level += Helpers.SaveSystem.Saver.GetCurrenetSave().startLevel;
            }

            int lenght = GetCurrentLenght(level);
            return Mathf.Min(15, lenght);
        }

        /// <summary>
        /// Finds the level whose length is at or above nose with the smallest excess, and ties keep
        /// the first pair enumerated. When nose is above 13 no entry qualifies, and the fallback
        /// mirrors GetCurrentLenght: nose 15 gives 38 + 2 * 5 = 48, which maps back to 15.
        /// </summary>
        public static int GetLevelForNose(int nose)
        {
            int result = -1;
            float diff = float.MaxValue;
            foreach (var pair in weaponLenght)
            {
                var temp = pair.Value - nose;

                if (temp < 0)
                    continue;
                if (diff > temp)
                {
                    result = pair.Key;
                    diff = temp;
                }
            }

            if (result == -1)
            {
                result = 38 + (nose - 13) * 5;
            }

            return result;
        }
    }

    public class WeaponPool : MonoBehaviour
    {
        public class WeaponHolder
        {
            public GameObject gameObject;
            public Transform transform;
            public SpriteRenderer renderer;
        }

        private static WeaponPool current;

        /// <summary>
        /// Returns the cached instance, else one found in the scene, else a new object with a fresh
        /// pool component.
        /// </summary>
        public static WeaponPool Current
        {
            get
            {
                if (current == null)
                {
                    current = FindObjectOfType<WeaponPool>();
                    if (current == null)
                    {
                        var newObj = new GameObject("WeaponPull");
                        current = newObj.AddComponent<WeaponPool>();
                    }
                }

                return current;
            }
        }

        [SerializeField]
        private int poolSize;

        private Queue<WeaponHolder> nonActiveWeapon;

        /// <summary>
        /// A second instance destroys its own object, so only the first pool stays registered.
        /// </summary>
        private void Awake()
        {
            if (current != null && current != this)
            {
                Destroy(gameObject);
                return;
            }

            current = this;
            DontDestroyOnLoad(this);
            // Refills only the queued, inactive holders up to poolSize when build index 1 loads;
            // holders still handed out are not counted. The lambda reads nonActiveWeapon, which
            // CreatePool below sets before any later load can fire it.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.buildIndex == 1)
                {
                    for (int i = nonActiveWeapon.Count; i < poolSize; ++i)
                    {
                        nonActiveWeapon.Enqueue(CreateNew());
                    }
                }
            };

            CreatePool();
        }

        /// <summary>
        /// Never returns null: an empty queue makes a new holder, so the pool can grow past
        /// poolSize. The holder stays parented to the pool until the caller moves it.
        /// </summary>
        public WeaponHolder GetWeapon(Sprite sprite, Material material, int order)
        {
            WeaponHolder holder = null;
            if (nonActiveWeapon.Count == 0)
            {
                holder = CreateNew();
            }
            else
            {
                holder = nonActiveWeapon.Dequeue();
            }

            holder.renderer.sprite = sprite;
            holder.renderer.material = material;
            holder.renderer.sortingOrder = order;
            holder.gameObject.SetActive(true);
            return holder;
        }

        /// <summary>
        /// Reparents the holder under the pool object, hides it and queues it for the next
        /// GetWeapon.
        /// </summary>
        public void Release(WeaponHolder released)
        {
            released.transform.SetParent(transform);
            released.gameObject.SetActive(false);
            nonActiveWeapon.Enqueue(released);
        }

        private void CreatePool()
        {
            nonActiveWeapon = new Queue<WeaponHolder>();
            for (int i = 0; i < poolSize; ++i)
            {
                nonActiveWeapon.Enqueue(CreateNew());
            }
        }

        private WeaponHolder CreateNew()
        {
            // New holders start inactive under the pool on the Weapon sorting layer; GetWeapon
            // later sets their sprite, material and order.
            GameObject created = new GameObject("weaponChain");
            created.transform.SetParent(transform);
            SpriteRenderer renderer = created.AddComponent<SpriteRenderer>();
            renderer.sortingLayerName = "Weapon";
            created.SetActive(false);
            return new WeaponHolder()
            {
                gameObject = created,
                transform = created.transform,
                renderer = renderer
            };
        }
    }
}
