/*
 * Keeps a pool of BubbleMiniGameV2 objects under this transform and gives each new spawn a
 * randomly weighted BubbleParameters entry. Awake creates bubblePoolCount bubbles and places the
 * first maxInitCount at random points across the area. While the arena game runs, Update spawns
 * one more at y = spawnPoint.y after each random delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Io.Props
{
    public class BubbleMiniGameControllerV2 : MonoBehaviour
    {
        public List<BubbleMiniGameV2> bubbles = new List<BubbleMiniGameV2>();
        [Serializable]
        public class BubbleParameters
        {
            public float size;
            public Vector2 speed;
            public float chance;
            /// <summary>
            /// Sprites and coins travel with the chosen entry to BubbleMiniGameV2.Spawn.
            /// </summary>
            public Sprite[] sprites;
            public int coins;
        }
        [SerializeField]
        private Vector2 spawnPoint = new Vector2(130, -90);

        [SerializeField]
        private Vector2 spawnTime = new Vector2 (1, 10);

        [SerializeField]
        private BubbleParameters [] bubbleParameters;

        float nextSpawnTime;

        [SerializeField]
        private int bubblePoolCount = 10;

        [SerializeField]
        private int maxInitCount = 5;
        
        void Awake()
        {
            for (int i = 0; i < bubblePoolCount; ++i)
            {
                bubbles.Add(Instantiate(Resources.Load<GameObject>("Prefabs/Bubbles/bubbleMiniV2"), new Vector3(0,1000), Quaternion.identity,transform).GetComponent<BubbleMiniGameV2>());

                if (i < maxInitCount)
                {
                    var spawnPos = (Vector2)new Vector3(Random.Range(-spawnPoint.x/2, spawnPoint.x/2), Random.Range(-spawnPoint.y, spawnPoint.y));
                    bubbles[i].Spawn(spawnPos, GetRandomBubble());
                }
            }
        }

        void Update()
        {
            if (!Location.Arenas.ArenaHelper.IsGameRun)
                return;
            if (nextSpawnTime < Time.time)
            {
                SpawnBubble();
            }
        }

        private void SpawnBubble()
        {
            // The timer restarts even when no bubble is free, so that spawn is simply skipped.
            nextSpawnTime = Time.time + Random.Range(spawnTime.x, spawnTime.y);
            for (int i = 0; i < bubbles.Count; ++i)
            {
                // A bubble still playing its pop animation is not reused.
                if (!bubbles[i].IsActive && !bubbles[i].IsAinimating)
                {
                    Vector2 pos = new Vector2(Random.Range(-spawnPoint.x / 2, spawnPoint.x / 2), spawnPoint.y);
                    bubbles[i].Spawn(pos, GetRandomBubble());
                    return;
                }
            }
        }

        /// <summary>
        /// The first entry whose running chance total exceeds the roll wins, falling back to entry
        /// 0.
        /// </summary>
        private BubbleParameters GetRandomBubble()
        {
            float rnd = Random.value;
            float sumChance = 0;
            for (int i = 0; i < bubbleParameters.Length; ++i)
            {
                sumChance += bubbleParameters[i].chance;
                if (rnd < sumChance)
                {
                    return bubbleParameters[i];
                }
            }
            return bubbleParameters[0];
        }
    }
}
