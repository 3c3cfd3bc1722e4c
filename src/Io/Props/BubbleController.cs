/*
 * Spawns and recycles a fixed set of Bubble props across columns of the arena. Awake splits the
 * width spawnPoint.x into poolsCount columns, creates poolCount bubbles and scatters the first
 * maxInitCount. While the game runs, Update spawns one inactive bubble at y = spawnPoint.y each
 * time a random delay passes, in a column no other bubble holds.
 */
using System;
using System.Collections.Generic;
using Io.Helpers;
using Io.Location.Arenas;
using Io.Player;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Io.Props
{
    public class BubbleController : MonoBehaviour
    {
        public List<Bubble> bubbles = new List<Bubble>();
        /// <summary>
        /// Set to the latest instance in Awake.
        /// </summary>
        public static BubbleController instance;

        [SerializeField]
        private Vector2 spawnPoint = new Vector2(130, -90);

        [SerializeField]
        private Vector2 spawnTime = new Vector2(1, 10);

        float nextSpawnTime;

        [SerializeField]
        private int poolCount = 10;

        [SerializeField]
        private int maxInitCount = 5;

        /// <summary>
        /// Gravity is drawn from this range; the default negative values make Dynamic bubbles rise.
        /// </summary>
        [SerializeField]
        private Vector2 gravityScale = new Vector2(-1, -2f);

        [SerializeField]
        int poolsCount = 20;

        private Pool[] pools;
        private int currentBubble;

        private const int trippleBubble = 5;

        private void Awake()
        {
            instance = this;
            pools = new Pool[poolsCount];
            // Each column uses the middle 80% of its slot: width 130 / 20 = 6.5 from start -65
            // gives column 0 from -64.35 to -59.15, leaving gaps between columns.
            float poolWidth = spawnPoint.x / pools.Length;
            float start = -spawnPoint.x / 2;

            for (int i = 0; i < pools.Length; ++i)
            {
                pools[i] = new Pool(start + poolWidth * (i + 0.1f), start + poolWidth * (i + 0.9f));
            }

            OnJoinedRoom();
        }

        /// <summary>
        /// InitProp runs before Spawn because single bubbles need the property block. If no column
        /// is free, the method returns and the remaining bubbles are not created.
        /// </summary>
        public void OnJoinedRoom()
        {
            for (int i = 0; i < poolCount; ++i)
            {
                bubbles.Add(Instantiate(Resources.Load<GameObject>("Prefabs/Bubbles/bubble"),
                    new Vector3(0, 1000), Quaternion.identity).GetComponent<Bubble>());
                bubbles[i].InitProp();

                if (i < maxInitCount)
                {
                    Pool pool = GetFreePool();
                    if (pool == null)
                        return;
                    // Initial bubbles start at random heights between -spawnPoint.y and
                    // spawnPoint.y instead of at the spawn edge.
                    var spawnPos = (Vector2)new Vector3(Random.Range(pool.x0, pool.x1),
                        Random.Range(-spawnPoint.y, spawnPoint.y));
                    var gravity = Random.Range(gravityScale.x, gravityScale.y);
                    bubbles[i].Spawn(spawnPos, gravity, false);
                    bubbles[i].InternalSpawn(pool);
                }
            }
        }

        void Update()
        {
            if (!ArenaHelper.IsGameRun)
                return;
            if (nextSpawnTime < Time.time)
            {
                SpawnBubble();
            }
        }

        private void SpawnBubble()
        {
            // The next delay is set before looking for a bubble, so when no bubble or column is
            // free this spawn is skipped until the next timer.
            nextSpawnTime = Time.time + Random.Range(spawnTime.x, spawnTime.y);
            for (int i = 0; i < bubbles.Count; ++i)
            {
                if (!bubbles[i].IsActive)
                {
                    var pool = GetFreePool();
                    if (pool == null)
                        return;
                    Vector2 pos = new Vector2(Random.Range(pool.x0, pool.x1), spawnPoint.y);
                    var gravity = Random.Range(gravityScale.x, gravityScale.y);
                    // Every fifth successful spawn is triple, starting with the first, at counter
                    // values 0, 5, 10 and so on.
                    bubbles[i].Spawn(pos, gravity, currentBubble % trippleBubble == 0);
                    bubbles[i].InternalSpawn(pool);
                    currentBubble++;
                    return;
                }
            }
        }

        private Pool GetFreePool()
        {
            // Starts at a random column, scans to the end, then wraps from the beginning,
            // returning null only when every column is filled.
            var start = Random.Range(0, pools.Length);
            if (!pools[start].isFilled)
                return pools[start];
            for (int i = start; i < pools.Length; i++)
            {
                if (!pools[i].isFilled)
                    return pools[i];
            }

            for (int i = 0; i < start; ++i)
            {
                if (!pools[i].isFilled)
                    return pools[i];
            }

            return null;
        }

        /// <summary>
        /// A column's horizontal bounds and whether a bubble currently holds it.
        /// </summary>
        public class Pool
        {
            public float x0;
            public float x1;
            public bool isFilled;

            public Pool(float fromX, float toX)
            {
                this.x0 = fromX;
                this.x1 = toX;
            }
        }
    }
}
