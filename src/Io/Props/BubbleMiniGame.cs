/*
 * Drives one tappable bubble in the mini game. Spawn sets its size, draw order, rising speed and
 * sprite from a type number and a bubble count. Catch pops it once, plays a burst and a sound
 * sized by the count and adds to the score. A bubble retires when it rises to y = 35, or when the
 * pop effect ends after a catch, which leaves IsActive true meanwhile so the controller does not
 * reuse it.
 */
using System.Collections;
using Io.Helpers;
using Io.Location.Arenas;
using Io.Player;
using Io.UI;
using UnityEngine;

namespace Io.Props
{
	public class BubbleMiniGame : MonoBehaviour
	{
		public bool IsActive { get; protected set; }
        /// <summary>
        /// Guards Catch so a bubble is popped only once per spawn.
        /// </summary>
        public bool IsCatched { get; protected set; }
        [SerializeField]
        private Sprite[] oneSprite;

        [SerializeField]
        private Sprite[] trippleBubblesSprites;

        [SerializeField]
        private Sprite[] dubleSprite;

        [SerializeField]
        private Rigidbody2D rigidbody2D;

        [SerializeField]
        private SpriteRenderer threeRend;
        
        [SerializeField]
        private Collider2D collider2D;

        [SerializeField]
        private ParticleSystem particle;

        [SerializeField]
        private ParticleSystemRenderer particlerRenderer;

        private MaterialPropertyBlock propertyBlock;

        [SerializeField]
        private Sprite bottomOneSprite;

        private float gravityScale = 0;
        private int rewardCoef = 1;

        /// <summary>
        /// Indexed by rewardCoef - 1: one, two or three staggered bursts.
        /// </summary>
        private static readonly ParticleSystem.Burst[][] burst = new[]
        {
            new[]
            {
                new ParticleSystem.Burst(0, 15)
            },
            new[]
            {
                new ParticleSystem.Burst(0, 15),
                new ParticleSystem.Burst(0.15f, 12)
            },
            new[]
            {
                new ParticleSystem.Burst(0, 15),
                new ParticleSystem.Burst(0.15f, 12),
                new ParticleSystem.Burst(0.3f, 10)
            }
        };

       

        private void FixedUpdate()
        {
            if (IsActive)
            {
                // Top edge where uncaught bubbles are hidden and retired.
                if (rigidbody2D.position.y >= 35)
                {
                    SetActive(false);
                    IsActive = false;
                }
            }
        }

        private IEnumerator Animate(float duration)
        {
            yield return new WaitForSeconds(duration);
                IsActive = false;
        }

       

        /// <summary>
        /// Inactive bubbles become Static bodies so they stop moving.
        /// </summary>
        public void SetActive(bool active)
        {
            threeRend.enabled = active;
            collider2D.enabled = active;
            rigidbody2D.bodyType = active? RigidbodyType2D.Dynamic : RigidbodyType2D.Static;
        }

        public void Spawn(Vector2 position, float gravity, float size, int order, int count)
        {
            var main = particle.main;
            // Lower order numbers draw larger particles: order 1 gives start size 3, order 3 gives
            // size 1.
            main.startSize = new ParticleSystem.MinMaxCurve(4-order);
            IsActive = true;
            IsCatched = false;
            // Order 1 sorts around 3000 (2900 to 3099, since the integer Range excludes its
            // maximum) and order 3 around 1000, so lower orders draw in front; the particles sit
            // one step behind their bubble.
            int rnd = (4-order) * 1000;
            rnd = Random.Range(rnd - 100, rnd + 100);
            particlerRenderer.sortingOrder = rnd-1;
            threeRend.sortingOrder = rnd;
            transform.localScale = new Vector3(size,size,size);
            transform.position = position;
            SetActive(true);
            // Gravity is negated so the positive speed from the controller makes the bubble rise.
            rigidbody2D.gravityScale = -gravity;
            // Counts 1 and 3 pick single and triple sprites; any other count is treated as a
            // double with reward 2.
            if (count == 1)
            {
                rewardCoef = 1;
                threeRend.sprite = oneSprite[Random.Range(0, oneSprite.Length)];
            }
            else if (count == 3)
            {
                rewardCoef = 3;
                threeRend.sprite = trippleBubblesSprites[Random.Range(0, trippleBubblesSprites.Length)];
            }
            else
            {
                rewardCoef = 2;
                threeRend.sprite = dubleSprite[Random.Range(0, dubleSprite.Length)];
            }
        }

        /// <summary>
        /// ContextMenu lets Catch be run from the inspector.
        /// </summary>
        [ContextMenu("Catch")]
        public void Catch()
        {
            // Ignores taps on retired or already popped bubbles.
            if(!IsActive || IsCatched)
                return;
            IsCatched = true;
            SetActive(false);
            particle.emission.SetBursts(burst[rewardCoef-1]);
            switch (rewardCoef)
            {
                case 1:
                    Sounds.SoundManager.Play(Sounds.SoundType.OnBubble);
                    break;
                case 2:
                    Sounds.SoundManager.Play(Sounds.SoundType.OnBubble2);
                    break;
                case 3:
                    Sounds.SoundManager.Play(Sounds.SoundType.OnBubble3);
                    break;
            }
            particle.Play(false);
            StartCoroutine(Animate(particle.main.duration));

            // Score grows by the bubble's count, 1 to 3.
            UIMiniGame.UpdateScore(rewardCoef);
        }

        public void InitProp()
        {
        }
	}
}
