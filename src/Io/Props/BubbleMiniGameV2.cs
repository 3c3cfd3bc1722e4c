/*
 * Runs one rising bubble in the mini game. Spawn sets its size, draw order, rise speed, reward and
 * sprite, then activates it. FixedUpdate lifts it every physics step until it reaches maxHeight.
 * Visual-status callbacks turn physics, collider and sprite on only while it is both active and on
 * screen. A player touching it triggers Catch, which plays a burst and sound scaled to the reward,
 * credits the local player and deactivates the bubble after the particle duration.
 */
using System.Collections;
using Io.Helpers;
using Io.Player;
using Io.Sounds;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Io.Props
{
    public class BubbleMiniGameV2 : MonoBehaviour, IVisualStatusAgent
    {
        private const int defRewardCoef = 1;
        [SerializeField] private Rigidbody2D rigidbody2D;
        [SerializeField] private SpriteRenderer spriteRender;
        [SerializeField] private Collider2D collider2D;
        [SerializeField] private float maxHeight;
        [SerializeField] private ParticleSystem particle;

        /// <summary>
        /// Catch picks an entry by rewardCoef - 1, so only coin values 1 to 3 have a burst set,
        /// growing from one burst to three.
        /// </summary>
        private static readonly ParticleSystem.Burst[][] burst = new ParticleSystem.Burst[][]
        {
            new[] {new ParticleSystem.Burst(0, 15)},
            new[] {new ParticleSystem.Burst(0, 15), new ParticleSystem.Burst(0.15f, 12)},
            new[]
            {
                new ParticleSystem.Burst(0, 15), new ParticleSystem.Burst(0.15f, 12),
                new ParticleSystem.Burst(0.3f, 10)
            }
        };

        public bool IsActive { get; protected set; }
        /// <summary>
        /// True from Catch until Animate finishes; it blocks a second catch.
        /// </summary>
        public bool IsAinimating { get; protected set; }
        private bool isVisible;
        [SerializeField] private VisualStatusV2 visualStatus;
        private float gravityScale;
        /// <summary>
        /// Reward in coins, overwritten by Spawn.
        /// </summary>
        private int rewardCoef = 3;

        private void Start()
        {
            // Turns tracking on at start so the first status callback sets the physics and render
            // state.
            visualStatus.calculate = true;
            visualStatus.PushNow(this);
        }

        /// <summary>
        /// Off screen or inactive, the body is kinematic and unsimulated with collider and sprite
        /// off, so only the transform moves.
        /// </summary>
        public void OnVisualStatusChange(bool isOnScreeen)
        {
            isVisible = isOnScreeen;
            if (isVisible && IsActive)
            {
                collider2D.enabled = true;
                spriteRender.enabled = true;
                rigidbody2D.simulated = true;
                rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
            }
            else
            {
                rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
                rigidbody2D.simulated = false;
                collider2D.enabled = false;
                spriteRender.enabled = false;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
           
            var playerI = other.GetComponentInParent<BasePlayer>();
            if (playerI != null && playerI.IsInit)
            {
                Catch(playerI);
            }
        }

        private void FixedUpdate()
        {
            if (IsActive)
            {
                if (!isVisible)
                { 
                    // gravityScale is a per-step offset, not Unity gravity: 0.05 at 50 physics
                    // steps per second rises 2.5 units/s.
                    transform.position += new Vector3(0, gravityScale,0);
                }
                else
                {
                    rigidbody2D.MovePosition(transform.position + new Vector3(0, gravityScale));
                }
                // Reaching maxHeight deactivates the bubble so it can be spawned again; the
                // transform is read, as off screen only the transform moves.
                if (transform.position.y >= maxHeight)
                {
                    SetActive(false);
                }
            }
        }

        private IEnumerator Animate(float duration)
        {
            yield return new WaitForSeconds(duration);
            IsAinimating = false;
            SetActive(false);
        }

        public void SetActive(bool active)
        {
            IsActive = active;
            // Tracking follows the active flag, so an inactive bubble stops receiving status
            // updates.
            rigidbody2D.simulated = true;
            visualStatus.calculate = active;

            if (IsActive)
            {
                // Refreshes isVisible before the branch below reads it.
                visualStatus.PushNow(this);
                if (isVisible)
                {
                    spriteRender.enabled = true;
                    collider2D.enabled = true;
                }
                else
                {
                    spriteRender.enabled = false;
                    collider2D.enabled = false;
                }
                
            }
            else
            {
                spriteRender.enabled = false;
                collider2D.enabled = false;
            }
        }

        public void Spawn(Vector2 position, BubbleMiniGameControllerV2.BubbleParameters parameters)
        {
            // Int Random.Range excludes its upper bound, so 1 coin gives 5000 to 14999 and 2 coins
            // give 15000 to 24999; bubbles worth more always draw on top.
            spriteRender.sortingOrder = parameters.coins * 10000 + Random.Range(-5000, 5000);
            transform.localScale = new Vector3(parameters.size, parameters.size, parameters.size);
            transform.position = position;
            SetActive(true);
            // Rise step is random between speed.x and speed.y.
            gravityScale = Random.Range(parameters.speed.x, parameters.speed.y);
            rewardCoef = parameters.coins;
            spriteRender.sprite = parameters.sprites[UnityEngine.Random.Range(0, parameters.sprites.Length)];
        }

        private void Catch(BasePlayer player)
        {
            if (IsAinimating || !IsActive) return;
            IsAinimating = true;
            gravityScale = 0;
            // Stops the bubble in place; clearing the sprite hides it while the particles play.
            rigidbody2D.simulated = false;
            spriteRender.sprite = null;
            particle.emission.SetBursts(burst[(rewardCoef - 1)]);
            switch (rewardCoef)
            {
                case 1:
                    SoundManager.Play(SoundType.OnBubble);
                    break;
                case 2:
                    SoundManager.Play(SoundType.OnBubble2);
                    break;
                case 3:
                    SoundManager.Play(SoundType.OnBubble3);
                    break;
                default:
                    SoundManager.Play(SoundType.OnBubble);
                    break;
            }
            particle.Play(false);
            // Deactivation waits for the particle system's duration.
            StartCoroutine(Animate(particle.main.duration));
            // Only the local player collects stars; another player just pops the bubble.
            if (player == BasePlayer.localPlayer)
                BasePlayer.localPlayer.AddStarsBubble(rewardCoef, true);
        }
    }
}
