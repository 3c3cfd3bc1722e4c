/*
 * Runs the tap-to-pop mini game: it keeps a pool of BubbleMiniGame objects, spawns one at a random
 * x at the spawn line after each random delay, and pops any bubble touched on screen. Each spawn
 * draws a weighted parameter entry whose index selects a static speed modifier and the bubble's
 * type, and types 2 and 3 may instead yield a smaller single bubble.
 */
using System;
using System.Collections.Generic;
using Io.UI;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Io.Props
{
	public class BubbleMiniGameController : MonoBehaviour
	{
		public List<BubbleMiniGame> bubbles = new List<BubbleMiniGame>();
        [Serializable]
        public class BubbleParameters
        {
            public float size;
            public Vector2 speed;
            public float chance;
        }
        /// <summary>
        /// Speed multipliers per parameter index, where 50 means unchanged; being static, they are
        /// shared by all instances.
        /// </summary>
        public static float speedModificator0 = 50;
        public static float speedModificator1 = 50;
        public static float speedModificator2 = 50;
        [SerializeField]
		private Vector2 spawnTime = new Vector2 (1, 10);
        [SerializeField]
        private BubbleParameters [] parameters;

		float nextSpawnTime;

		[SerializeField]
		private int poolCount = 10;
      

        private const int trippleBubble = 5;
	    private int currentBubble;

		private Camera mainCamera;
        private Vector2 minMaxX;
        private float spawnY;


        private void Awake()
        {
	        mainCamera = Camera.main;
	        // Bubbles spawn within 90% of the view's left and right world edges; spawnY scales the
	        // bottom edge by 1.3, which lies below the view when that edge has a negative y.
	        minMaxX = new Vector2(mainCamera.ViewportToWorldPoint(new Vector3(0,0)).x*0.9f, mainCamera.ViewportToWorldPoint(new Vector3(1,0)).x*0.9f);
	        spawnY = mainCamera.ViewportToWorldPoint(new Vector3(0,0)).y * 1.3f;
			// Hides the loading panel if one exists.
			if (Io.UI.LoadingPanel.Instance != null)
				Io.UI.LoadingPanel.Instance.Show(false);
			OnJoinedRoom();
		}

		public void OnJoinedRoom()
		{
			for (int i = 0; i < poolCount; ++i)
			{
				bubbles.Add(Instantiate(Resources.Load<GameObject>("Prefabs/Bubbles/bubbleMiniGame"),
					new Vector3(0, 1000), Quaternion.identity).GetComponent<BubbleMiniGame>());
				bubbles[i].InitProp();
			}
		}

		void Update()
		{
			
			// Spawning here does not depend on any arena game state.
			if (nextSpawnTime < Time.time)
			{
				SpawnBubble();
			}
			
			// Only touches that begin this frame are tested; the ray starts at the touched world
			// point and pops colliders tagged Bubble.
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (Input.GetTouch(i).phase == TouchPhase.Began)
				{
					var touch = Input.GetTouch(i).position;
					RaycastHit2D hit = Physics2D.Raycast(mainCamera.ScreenToWorldPoint(new Vector3(touch.x, touch.y, 10)), -Vector3.forward);
					if (hit.collider != null && hit.collider.tag == "Bubble")
					{
						hit.collider.GetComponent<BubbleMiniGame>().Catch();
					}
				}
			}
		}

		private void SpawnBubble()
		{
			nextSpawnTime = Time.time + Random.Range(spawnTime.x, spawnTime.y);
			for (int i = 0; i < bubbles.Count; ++i)
			{
				if (!bubbles[i].IsActive)
				{
                    int chanceIndex;
                    // chanceIndex is the weighted entry; it also picks the speed modifier and,
                    // plus one, the bubble's type.
                    var bubbleParameters = GetParameters(out chanceIndex);

				    float flySpeed;
                    switch (chanceIndex)
                    {
                        case 0:
                            flySpeed = speedModificator0;
                            break;
                        case 1:
                            flySpeed = speedModificator1;
                            break;
                        case 2:
                            flySpeed = speedModificator2;
                            break;
                        default:
                            flySpeed = speedModificator0;
                            break;
                    } 

                    Vector2 pos = new Vector3(Random.Range(minMaxX.x, minMaxX.y), spawnY);
					// Scaled by modifier / 50, so a modifier of 75 makes the bubble 1.5 times
					// faster.
					var speed = Random.Range(bubbleParameters.speed.x, bubbleParameters.speed.y)*(flySpeed/50f);
				    float size = bubbleParameters.size;
                    int countIndex = chanceIndex;

                    // Type 3 and type 2 bubbles each have a 50% chance to become single bubbles
                    // shrunk by 2.5 or 1.5, while keeping the type used for draw order and
                    // particle size.
                    if (chanceIndex == 2)
				    {   
                        if (Random.value < 0.5f)
                        {
                            size = size / 2.5f;
                            countIndex = 0;
                        }
				    }
                    else if (chanceIndex == 1)
				    {
                        if (Random.value < 0.5f)
                        {
                            size = size / 1.5f;
                            countIndex = 0;
                        }
				    }

					// The speed is passed as gravity, which BubbleMiniGame negates.
					bubbles[i].Spawn(pos, speed, size, chanceIndex+1, countIndex+1);
				    currentBubble++;
					return;
				}
			}
		}

	    /// <summary>
	    /// Walks the cumulative chances: with 0.5, 0.3 and 0.2, a roll of 0.65 lands on index 1. If
	    /// the chances sum below the roll, index 0 is used, so the array must not be empty.
	    /// </summary>
	    private BubbleParameters GetParameters(out int index)
        {
            
            float rnd = Random.value;
            float sumChance = 0;
            for (int i = 0; i < parameters.Length; ++i)
            {
                sumChance += parameters[i].chance;
                if (rnd < sumChance)
                {
                    index = i;
                    return parameters[i];
                }
            }
            index = 0;
            return parameters[0];
        }
		
		
	}
}
