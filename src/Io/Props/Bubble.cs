/*
 * Drives one floating bubble prop that gives stars when the local player touches it and plays a
 * burst effect. Spawn places and styles it as a single or triple bubble, and InternalSpawn then
 * ties it to a column from BubbleController; the column is freed once the bubble climbs past y =
 * -15 or is hidden. A VisualStatus component reports visibility, switching the body between
 * dynamic physics and a kinematic body moved by hand. After a catch IsActive stays true until the
 * particle duration ends, so the controller does not reuse the bubble mid effect.
 */
using System.Collections;
using Io.Helpers;
using Io.Location.Arenas;
using Io.Player;
using UnityEngine;

namespace Io.Props
{
    public class Bubble : MonoBehaviour, IVisualStatusAgent
    {
        /// <summary>
        /// Cleared only by the top-out in FixedUpdate, by Animate after a catch, or by a catch from
        /// a hidden player; SetActive(false) alone leaves it set.
        /// </summary>
        public bool IsActive { get; protected set; }

        [SerializeField]
        private Sprite oneSprite;

        [SerializeField]
        private Sprite[] trippleBubblesSprites;

        [SerializeField]
        private Rigidbody2D rigidbody2D;

        [SerializeField]
        private SpriteRenderer threeRend;

        [SerializeField]
        private SpriteRenderer topRend;

        [SerializeField]
        private SpriteRenderer bottomRenderer;

        [SerializeField]
        private Collider2D collider2D;

        [SerializeField]
        private ParticleSystem particle;

        /// <summary>
        /// Created in InitProp; Spawn needs it for single bubbles, so InitProp must run first.
        /// </summary>
        private MaterialPropertyBlock propertyBlock;
        private BubbleController.Pool bubblePool;

        private bool isVisuble;

        /// <summary>
        /// Three staggered bursts for triple bubbles caught by the local player; botBurst below is
        /// the smaller set for other visible players.
        /// </summary>
        private static readonly ParticleSystem.Burst[] playerBurst = new[]
        {
            new ParticleSystem.Burst(0, 15),
            new ParticleSystem.Burst(0.15f, 12),
            new ParticleSystem.Burst(0.3f, 10)
        };

        private static readonly ParticleSystem.Burst[] botBurst = new[]
        {
            new ParticleSystem.Burst(0, 10),
            new ParticleSystem.Burst(0.15f, 7),
            new ParticleSystem.Burst(0.3f, 5)
        };

        [SerializeField]
        private VisualStatus visualStatus;
        [SerializeField]
        private Sprite bottomOneSprite;

        /// <summary>
        /// One entry is picked per single bubble and sent as _HueShift to the top renderer.
        /// </summary>
        private readonly float[] colors =
            new[] {0f, 0.15f, 0.25f, 0.6f, 0.9f, 0.65f, 0.85f, 0.79f, 0.45f};

        /// <summary>
        /// Upward move per fixed step, used only while off-screen, when the body is kinematic and
        /// gravity does not act.
        /// </summary>
        private static Vector2 speed = new Vector2(0, 0.0999999f);

        private int rewardCoef = 1;

        private void Start()
        {

            if (ArenaHelper.currentArena != null)
            {
                ArenaHelper.currentArena.GameRunChange += CurrentArenaOnGameRunChange;
            }

            // Replaces any serialized VisualStatus with a new component and pushes this agent so
            // visibility callbacks start at once.
            visualStatus = gameObject.AddComponent<VisualStatus>();
            visualStatus.calculate = true;
            visualStatus.PushNow(this);
        }

        /// <summary>
        /// Visible bubbles use dynamic physics with their gravity scale; hidden ones become
        /// kinematic and FixedUpdate moves them.
        /// </summary>
        public void OnVisualStatusChange(bool b)
        {
            isVisuble = b;
            if (!isVisuble)
            {
                rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
            }
            else
            {
                rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
            }
        }

        /// <summary>
        /// Freezes the bubble's physics while the arena game is not running.
        /// </summary>
        private void CurrentArenaOnGameRunChange()
        {
            if (ArenaHelper.IsGameRun)
            {
                rigidbody2D.simulated = true;
            }
            else
            {
                rigidbody2D.simulated = false;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Looks the player up on the collider's parents, so a child collider also counts;
            // uninitialized players are ignored.
            BasePlayer player = other.GetComponentInParent<BasePlayer>();
            if (player != null && player.IsInit)
            {
                Catch(player);
            }
        }

        private void FixedUpdate()
        {
            if (!isVisuble)
                rigidbody2D.position += speed;

            // Checks are skipped while IsSpeedUp is set. At y >= 67.5 the bubble is hidden and
            // retired; reaching -15 first frees its column only once, since bubblePool is then
            // nulled.
            if (IsActive && !Helpers.InternetStatusManager.IsSpeedUp)
            {
                if (rigidbody2D.position.y >= 67.5)
                {
                    SetActive(false);
                    IsActive = false;
                    visualStatus.calculate = false;
                }
                else if (rigidbody2D.position.y >= -15 && bubblePool != null)
                {
                    bubblePool.isFilled = false;
                    bubblePool = null;
                }
            }
        }

        private IEnumerator Animate(float duration)
        {
            yield return new WaitForSeconds(duration);
            IsActive = false;
            visualStatus.calculate = false;
        }

        /// <summary>
        /// Turning on marks the bubble active and its column filled; turning off hides the
        /// renderers and collider and frees the column but does not clear IsActive, which callers
        /// handle.
        /// </summary>
        public void SetActive(bool active)
        {
            if (active)
            {
                IsActive = active;
                visualStatus.calculate = true;
                visualStatus.PushNow(this);
            }
            threeRend.enabled = active;
            topRend.enabled = active;
            bottomRenderer.enabled = active;
            collider2D.enabled = active;
            if (active)
            {
                if (bubblePool != null)
                    bubblePool.isFilled = true;
            }
            else
            {
                if (bubblePool != null)
                { 
                    bubblePool.isFilled = false;
                    bubblePool = null;
                }
            }
        }

        /// <summary>
        /// Links the bubble to its column and marks it filled; the controller calls this right
        /// after Spawn.
        /// </summary>
        public void InternalSpawn(BubbleController.Pool currentPool)
        {
            bubblePool = currentPool;
            bubblePool.isFilled = true;
        }

        /// <summary>
        /// Single bubbles get a random hue and reward 1 and use the top and bottom renderers;
        /// triple ones show only a random triple sprite and reward 3.
        /// </summary>
        public void Spawn(Vector2 position, float gravity, bool tripple)
        {
            transform.position = position;
            SetActive(true);
            rigidbody2D.gravityScale = gravity;
            if (!tripple)
            {
                rewardCoef = 1;
                propertyBlock.SetFloat("_HueShift", colors[Random.Range(0, colors.Length)]);
                topRend.SetPropertyBlock(propertyBlock);
                bottomRenderer.sprite = bottomOneSprite;
                topRend.sprite = oneSprite;
                threeRend.sprite = null;
            }
            else
            {
                rewardCoef = 3;
                threeRend.sprite = trippleBubblesSprites[Random.Range(0, trippleBubblesSprites.Length)];
                topRend.sprite = null;
                bottomRenderer.sprite = null;
            }
        }

        /// <summary>
        /// The local player gets a sound, a burst and rewardBubble * rewardCoef stars, three times
        /// the setting for a triple; other visible players only see the burst; for hidden players
        /// the bubble retires at once with no effect.
        /// </summary>
        private void Catch(BasePlayer player)
        {
            SetActive(false);

            if (player == BasePlayer.localPlayer)
            {
                if (rewardCoef == 1)
                {
                    particle.emission.SetBursts(new[] {new ParticleSystem.Burst(0, 15)});
                }
                else
                {
                    particle.emission.SetBursts(playerBurst);
                }

                Sounds.SoundManager.Play(rewardCoef == 1 ? Sounds.SoundType.OnBubble : Sounds.SoundType.OnBubble2);
                particle.Play(false);
                StartCoroutine(Animate(particle.main.duration));

                // The second argument is true only for single bubbles.
                BasePlayer.localPlayer.AddStarsBubble(Assets.Scripts.Helpers.GameSettings.Loaded.rewardBubble * rewardCoef, rewardCoef == 1);
            }
            else if (player.IsVisible)
            {
                if (rewardCoef == 1)
                {
                    particle.emission.SetBursts(new[] {new ParticleSystem.Burst(0, 10)});
                }
                else
                {
                    particle.emission.SetBursts(botBurst);
                }

                particle.Play(false);
                StartCoroutine(Animate(particle.main.duration));
            }
            else
            {
                IsActive = false;
                visualStatus.calculate = false;
            }
        }

        /// <summary>
        /// The block carries the single sprite's texture as _MainTex.
        /// </summary>
        public void InitProp()
        {
            propertyBlock = new MaterialPropertyBlock();
            propertyBlock.SetTexture("_MainTex", oneSprite.texture);
        }
    }
}
