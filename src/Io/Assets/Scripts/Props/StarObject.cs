/*
 * Runs one star pickup from spawn to collection. Init places the star and, if it is on screen,
 * glides it outward to a random point clamped to the arena; if it is off screen, it is placed at
 * the scattered point at once. Once settled, FixedUpdate looks for a living, non-immortal player
 * whose square around the star's rounded snapshot (selfHashX/Y) holds it; on screen that player
 * must also face the star. Update then pulls the star in and shrinks it until it is eaten. Any
 * exit path returns the star to StarPool, which owns reuse.
 */
using UnityEngine;
using Io.Location.Arenas;
using Io.Player;
using Io.Player.Properies;
using Io.Sounds;
using Io.UI;

namespace Io.Assets.Scripts.Props
{
    /// <summary>
    /// Mmmm, star objects contain game logic code.
    /// </summary>
    public class StarObject : MonoBehaviour
    {
        /// <summary>
        /// Base scatter radius shared by all stars; Init multiplies a unit-circle point by it and
        /// by 1 to 1.5, so a star lands up to 7.2 units from its spawn point.
        /// </summary>
        private static float distanceFromTarget = 4.8f;

        /// <summary>
        /// Half the side of the square around a player that FixedUpdate tests against the star
        /// snapshot; also the upper end of the shrink range in Update.
        /// </summary>
        [SerializeField, Range(0.01f, 10)] private float minDistanceToMove = 3;
        [SerializeField, Range(0.01f, 2)] private float moveToSpeed = 1f;
        [SerializeField, Range(0.01f, 10)] private float eatDistance = 0.3f;
        /// <summary>
        /// Lower bound for the approach scale, so a star never shrinks below this while flying to a
        /// player.
        /// </summary>
        [SerializeField, Range(0.01f, 1)] private float minScale = 0.25f;
        /// <summary>
        /// One camera reference cached for every star; SetVisibility fills it lazily.
        /// </summary>
        private static Camera mainCamera;
        private BasePlayer targetPlayer;

        /// <summary>
        /// Sets star position.
        /// </summary>
        /// <param name="position">Position.</param>
        public void Init(Vector2 position)
        {
            // Pooled stars are reused, so scale, target and timers left from the previous life are
            // reset here.
            transform.localScale = new Vector3(1, 1, 1);
            actualScale = 1;
            invisibleTime = 0f;
            targetPlayer = null;
            transform.position = position;

            // Must run before the branch below, which reads visible.
            SetVisibility();

            if (visible)
            {
                initialDestanationMovingProgress = 0f;
                initialDestanation = position +
                                     Random.insideUnitCircle * distanceFromTarget *
                                     UnityEngine.Random.Range(1f, 1.5f);
                
                // CurrentArenaSize is compared with absolute coordinates, so it acts as a
                // half-extent: with size.x 50, a destination x of -53 becomes -50.
                if (Mathf.Abs(initialDestanation.x) > ArenaHelper.currentArena.CurrentArenaSize.x)
                {
                    initialDestanation.x = Mathf.Sign(initialDestanation.x) * ArenaHelper.currentArena.CurrentArenaSize.x;
                }

                if (Mathf.Abs(initialDestanation.y) > ArenaHelper.currentArena.CurrentArenaSize.y)
                {
                    initialDestanation.y = Mathf.Sign(initialDestanation.y) * ArenaHelper.currentArena.CurrentArenaSize.y;
                }
                
                fromDestanation = position;
            }
            else
            {
                // Any value of 1 or more skips DoInitialMoving and lets FixedUpdate start
                // searching straight away.
                initialDestanationMovingProgress = 1.5f;
                transform.position = position + Random.insideUnitCircle * distanceFromTarget *
                    UnityEngine.Random.Range(1f, 1.5f);

                // Snapshot rounded to 0.1, e.g. x 3.46 gives 34.6, rounds to 35 and ends as 3.5;
                // FixedUpdate tests players against this, not the live position.
                selfHashX = Mathf.Round(transform.position.x * 10) / 10f;
                selfHashY = Mathf.Round(transform.position.y * 10) / 10f;
            }
        }

        /// <summary>
        /// Lerp fraction toward the target player, accumulated every frame and reset to 0 when a
        /// target is picked.
        /// </summary>
        private float moveState;
        private float selfHashX, selfHashY;
        private bool doInitialMoving;
        private Vector2 initialDestanation;
        private Vector2 fromDestanation;
        private float initialDestanationMovingProgress;
        float actualScale = 1;
        float invisibleTime = 0;
        private bool visible = true;

        private void Update()
        {
            if (!visible)
            {
                // Only counts while hidden and is zeroed once visible; FixedUpdate releases the
                // star after 5 seconds of it.
                invisibleTime += Time.deltaTime;
                if (targetPlayer != null)
                {
                    // A lost target leaves the star where it is, and the fresh snapshot lets
                    // FixedUpdate pick a new player.
                    if (targetPlayer.isDead || targetPlayer.IsImmortal)
                    {
                        targetPlayer = null;
                        selfHashX = Mathf.Round(transform.position.x * 10) / 10f;
                        selfHashY = Mathf.Round(transform.position.y * 10) / 10f;
                    }
                    else
                    {
                        // Off screen there is no fly-in: a targeted star is handed over at once.
                        AddStarToPlayer();
                    }
                }

                return;
            }
            else
            {
                invisibleTime = 0;
            }

            DoInitialMoving();

            if (targetPlayer != null)
            {
                if (targetPlayer.isDead || targetPlayer.IsImmortal)
                {
                    targetPlayer = null;
                    selfHashX = Mathf.Round(transform.position.x * 10) / 10f;
                    selfHashY = Mathf.Round(transform.position.y * 10) / 10f;
                }
                else
                {
                    // The factor is at least 1; a player moving at 60 units/s gives 3 ×
                    // moveToSpeed. Because moveState keeps growing and the lerp starts from the
                    // current position, the approach speeds up and reaches the player once
                    // moveState hits 1.
                    moveState += Mathf.Max(1, targetPlayer.Velosity.magnitude / 20) * moveToSpeed * Time.deltaTime;
                    transform.position = Vector2.Lerp(transform.position, targetPlayer.Position, moveState);

                    // Check distance to target.
                    float distance = Vector2.Distance(targetPlayer.Position, transform.position);
                    if (distance < eatDistance)
                    {
                        AddStarToPlayer();
                    }

                    // Set scale by distance to target. More closer - more smaller.
                    float normalSize = distance / (minDistanceToMove - eatDistance);
                    normalSize = Mathf.Clamp(normalSize, minScale, 1);
                    actualScale = Mathf.Lerp(actualScale, normalSize, Time.deltaTime * 5f);
                    transform.localScale = new Vector3(actualScale, actualScale, actualScale);
                }
            }
            else
            {
                // Half a unit past the arena edge an untargeted star fades out and is released
                // once its scale drops to 0.01.
                if (Mathf.Abs(transform.position.x) - 0.5f >= ArenaHelper.currentArena.CurrentArenaSize.x ||
                    Mathf.Abs(transform.position.y) - 0.5f >= ArenaHelper.currentArena.CurrentArenaSize.y)
                {
                    actualScale = Mathf.Lerp(actualScale, 0, Time.deltaTime * 5f);
                    transform.localScale = new Vector3(actualScale, actualScale, actualScale);
                    if (actualScale <= 0.01)
                    {
                        StarPool.Current.Release(this);
                    }
                }
                else 
                {
                    
                    // Grows back to full size after a target was lost mid-approach.
                    if (actualScale < 1)
                    {
                        actualScale = Mathf.Lerp(actualScale, 1, Time.deltaTime * 5f);
                        transform.localScale = new Vector3(actualScale, actualScale, actualScale);
                    }
                    
                }
            }
        }

        private void FixedUpdate()
        {
            // The search only runs for untargeted stars that have finished their scatter glide.
            if (targetPlayer == null && initialDestanationMovingProgress >= 1f)
            {
                if (!visible)
                {
                    if (invisibleTime > 5)
                    {
                        StarPool.Current.Release(this);
                        return;
                    }
                }

                int length = BasePlayer.allPlayers.Count;
                for (int i = 0; i < length; i++)
                {
                    var enemy = BasePlayer.allPlayers[i];
                    if (enemy.isDead || enemy.IsImmortal)
                        continue;
                    var positionEnemy = enemy.Position;

                    // Axis-aligned box test: the rounded snapshot must lie within
                    // minDistanceToMove of the player on both x and y.
                    if (selfHashX >= positionEnemy.x - minDistanceToMove &&
                        selfHashX <= positionEnemy.x + minDistanceToMove &&
                        selfHashY >= positionEnemy.y - minDistanceToMove &&
                        selfHashY <= positionEnemy.y + minDistanceToMove)
                    {
                        // On screen, the star must lie within 45 degrees of the player's
                        // Direction, measured from the player to the star; off screen this cone
                        // check is skipped.
                        if (!visible || Vector2.Angle(enemy.Direction, transform.position - (Vector3)positionEnemy) <= 45f)
                        {
                            moveState = 0f;
                            targetPlayer = BasePlayer.allPlayers[i];
                            if (!visible)
                            {
                                AddStarToPlayer();
                            }
                            // The first qualifying player in allPlayers order wins.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unity renderer callbacks; between Init calls they alone keep visible current.
        /// </summary>
        private void OnBecameVisible()
        {
            visible = true;
        }

        private void OnBecameInvisible()
        {
            visible = false;
        }

        /// <summary>
        /// Uses a viewport margin of 0.15 on each side, so points slightly off screen still count
        /// as visible. With no main camera, visible keeps its previous value.
        /// </summary>
        private void SetVisibility()
        {
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
                if (mainCamera == null)
                    return;
            }

            Vector3 screenPos = mainCamera.WorldToViewportPoint(transform.position);
            if (screenPos.x < -0.15f || screenPos.x > 1.15 || screenPos.y < -0.15f || screenPos.y > 1.15f)
            {
                visible = false;
            }
            else
            {
                visible = true;
            }
        }

        private void DoInitialMoving()
        {
            if (initialDestanationMovingProgress < 1f)
            {
                // With moveToSpeed 1, progress rises by 4 per second, so the glide takes 0.25 s.
                // The snapshot is taken once, at the destination, when progress reaches 1.
                initialDestanationMovingProgress += moveToSpeed * 4f * Time.deltaTime;
                if (initialDestanationMovingProgress >= 1f)
                {
                    selfHashX = Mathf.Round(initialDestanation.x * 10) / 10f;
                    selfHashY = Mathf.Round(initialDestanation.y * 10) / 10f;
                }

                transform.position = Vector2.Lerp(fromDestanation, initialDestanation, initialDestanationMovingProgress);
            }
        }

        /// <summary>
        /// Releases the star, so callers must not rely on it afterwards; the catch sound plays only
        /// for a locally controlled player.
        /// </summary>
        private void AddStarToPlayer()
        {
            if (targetPlayer.ControllLocal)
            {
                SoundManager.Play(SoundType.OnStarCatch);
            }

            targetPlayer.AddStars(1);
            StarPool.Current.Release(this);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Touch collection skips the box and cone checks, but only after the scatter glide is
            // finished.
            if (initialDestanationMovingProgress >= 1f)
            {
                var player = other.gameObject.GetComponentInParent<BasePlayer>();
                if (player != null)
                {
                    targetPlayer = player;
                    AddStarToPlayer();
                }
            }
        }
    }
}
