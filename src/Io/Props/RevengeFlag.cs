/*
 * Marks the player to take revenge on. A static current slot keeps only one flag on at a time, and
 * turning one on switches off the previous one. Show and hide work by driving the _Cutoff value of
 * a per-flag material from 0 to 1. This is a timed fade when on screen and not in speed-up mode,
 * and instant otherwise. ToggleOn subscribes to the flagged player's death event; ToggleOff
 * unsubscribes through current. When the event reports the local player, the flag turns off, plays
 * the Revenge animation and, in physics-star arenas, scatters reward stars.
 */
using System;
using System.Collections;
using Io.Assets.Scripts.Props;
using Io.Helpers;
using Io.Location.Arenas;
using Io.Player;
using Io.Player.Properies;
using Io.UI;
using UnityEngine;


namespace Io.Props
{
    public class RevengeFlag : MonoBehaviour
    {
        public static RevengeFlag current;
        [SerializeField] private PlayerProperties playerProperties;
        [SerializeField] private NetworkPlayerProperties networkProperties;
        [SerializeField] private BasePlayer self;
        [SerializeField] private VisualStatus visualStatus;
        private Material revengeMaterialInstance;

        /// <summary>
        /// Clones the shared material once per flag, so fading one flag leaves every other renderer
        /// of that material untouched.
        /// </summary>
        private Material revengeMaterial
        {
            get
            {
                if (revengeMaterialInstance == null)
                {
                    var rend = GetComponent<Renderer>();
                    revengeMaterialInstance = Instantiate(rend.sharedMaterial);
                    revengeMaterialInstance.name = UnityEngine.Random.Range(0, 1000).ToString();
                    rend.material = revengeMaterial;
                }

                return revengeMaterialInstance;
            }
        }

        /// <summary>
        /// Visibility from 0 (hidden) to 1 (shown), written to _Cutoff.
        /// </summary>
        private float curentState;
        /// <summary>
        /// The running fade coroutine, or null when none is running.
        /// </summary>
        private IEnumerator toggle;

        public void Start()
        {
            // In Kill the King mode the sprite is hidden for the flag's whole life.
            if (ArenaHelper.currentMode == Mode.KillTheKing)
            {
                GetComponent<SpriteRenderer>().enabled = false;
            }
        }


        public void ToggleOn()
        {
            if (current != null)
            {
                current.ToggleOff();
            }

            current = this;
            self.OnPlayerDead += SelfOnOnPlayerDead;
            if (visualStatus.IsVisible)
            {
                gameObject.SetActive(true);
                if (toggle != null)
                {
                    StopCoroutine(toggle);
                }

                // In speed-up mode the flag appears instantly instead of fading.
                if (InternetStatusManager.IsSpeedUp)
                {
                    SetVisibilityWhenInvisible(true);
                    
                }
                else
                {
                    toggle = SetVisibleWhenVisible(true);
                    StartCoroutine(toggle);
                }
            }
            else
            {
                SetVisibilityWhenInvisible(true);
            }
        }

        public void ToggleOff()
        {
            if (visualStatus.IsVisible)
            {
                if (toggle != null)
                {
                    StopCoroutine(toggle);
                }

                if (InternetStatusManager.IsSpeedUp)
                {
                    SetVisibilityWhenInvisible(false);
                }
                else
                {
                    toggle = SetVisibleWhenVisible(false);
                    // StartCoroutine needs an object active in the hierarchy, so an inactive flag
                    // starts no fade here.
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(toggle);
                    }
                    
                }
            }
            else
            {
                SetVisibilityWhenInvisible(false);
            }

            // Unsubscribes through current, so this is meant to run while a flag is current.
            current.self.OnPlayerDead -= current.SelfOnOnPlayerDead;
            current = null;
        }

        public void OnCurrentDeath()
        {
            // A running fade is replaced by a fade-out; with none running, only the current flag
            // reacts.
            if (toggle != null)
            {
                StopCoroutine(toggle);
                if (visualStatus.IsVisible)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        toggle = SetVisibleWhenVisible(false);
                        StartCoroutine(toggle);
                    }
                    else
                    {
                        SetVisibilityWhenInvisible(false);
                    }
                }
                else
                {
                    SetVisibilityWhenInvisible(false);
                }
            }
            else if (current == this)
            {
                if (visualStatus.IsVisible && gameObject.activeInHierarchy)
                {
                    toggle = SetVisibleWhenVisible(false);
                    StartCoroutine(toggle);
                }
                else
                {
                    SetVisibilityWhenInvisible(false);
                }
            }
        }

        public void OnCurrentRespawn()
        {
            // Only the current flag reappears; on screen it shows fully and blinks.
            if (current == this)
            {
                gameObject.SetActive(true);
                if (visualStatus.IsVisible)
                {
                    StartCoroutine(SetImmortal());
                }
                else
                {
                    SetVisibilityWhenInvisible(true);
                }
            }
        }

        private void SetVisibilityWhenInvisible(bool show)
        {
            curentState = show ? 1 : 0;
            revengeMaterial.SetFloat("_Cutoff", curentState);
            // Unlike TeamFlag, hiding here also deactivates the GameObject.
            gameObject.SetActive(show);
            toggle = null;
        }

        private IEnumerator SetVisibleWhenVisible(bool show)
        {
            // Duration covers only the remaining part: fadeTime 1 and curentState 0.4 give 0.6 s
            // to show. The divisor below works out to additionalTime, so during that show the
            // value runs from 0 to 1. If additionalTime is 0 the loop is skipped and the end state
            // is set.
            float additionalTime = playerProperties.fadeTime * (show ? (1f - curentState) : (curentState));
            float startFadeTime = Time.time;
            while ((Time.time - startFadeTime) < additionalTime)
            {
                if (show)
                {
                    curentState = (Time.time - startFadeTime) /
                                  (playerProperties.fadeTime - (playerProperties.fadeTime - additionalTime));
                }
                else
                {
                    curentState = 1 - ((Time.time - startFadeTime) /
                                       (playerProperties.fadeTime - (playerProperties.fadeTime - additionalTime)));
                }

                revengeMaterial.SetFloat("_Cutoff", curentState);
                yield return new WaitForEndOfFrame();
            }

            curentState = show ? 1 : 0;
            revengeMaterial.SetFloat("_Cutoff", curentState);
            if (!show)
            {
                // Deactivated only once the fade-out completes.
                gameObject.SetActive(false);
            }

            toggle = null;
        }

        protected IEnumerator SetImmortal()
        {
            curentState = 1f;
            revengeMaterial.SetFloat("_Cutoff", curentState);
            gameObject.SetActive(true);
            // _Blink stays on for immortalTime, then is switched off.
            revengeMaterial.SetFloat("_Blink", 1f);
            yield return new WaitForSeconds(networkProperties.immortalTime);
            revengeMaterial.SetFloat("_Blink", 0f);
        }

        private void SelfOnOnPlayerDead(BasePlayer basePlayer)
        {
            // Only an event naming the local player ends the revenge and pays out.
            if (basePlayer == BasePlayer.localPlayer)
            {
                ToggleOff();
                AnimationUI.Play("Revenge", null);
                if (ArenaHelper.IsPhysicStars)
                {
                    // The star count comes from rewardForRevenge in the loaded game settings.
                    StarPool.Current.InitStars(transform.position, Assets.Scripts.Helpers.GameSettings.Loaded.rewardForRevenge);
                }
                
            }
        }
    }
}
