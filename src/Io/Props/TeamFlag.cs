/*
 * Drives the team flag shown over a player. It fades a per-flag material clone's _Cutoff on screen
 * or sets it instantly off screen. Show, OnCurrentDeath and OnCurrentRespawn each stop any running
 * fade before starting their own, so only one fade runs at a time. IsVisible maps straight to the
 * GameObject's active state, which the fades never change.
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
    public class TeamFlag : MonoBehaviour
    {
        [SerializeField] private PlayerProperties playerProperties;
        [SerializeField] private NetworkPlayerProperties networkProperties;
        [SerializeField] private BasePlayer self;
        [SerializeField] private VisualStatus visualStatus;
        private Material teamMaterialInstance;

        public bool IsVisible
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }

        /// <summary>
        /// Clones the shared material once, so this flag's cutoff and blink leave other renderers
        /// alone.
        /// </summary>
        private Material TeamMaterial
        {
            get
            {
                if (teamMaterialInstance == null)
                {
                    var rend = GetComponent<Renderer>();
                    teamMaterialInstance = Instantiate(rend.sharedMaterial);
                    teamMaterialInstance.name = UnityEngine.Random.Range(0, 1000).ToString();
                    rend.material = TeamMaterial;
                }

                return teamMaterialInstance;
            }
        }

        private IEnumerator toggle;
        /// <summary>
        /// Starts at 1, so a new flag counts as fully shown.
        /// </summary>
        private float curentState = 1f;

        public void OnCurrentDeath(bool showEffect)
        {
            // An inactive flag ignores the death.
            if(!IsVisible)
            {
                return;
            }
            if (toggle != null)
            {
                StopCoroutine(toggle);
            }

            // With showEffect false or the flag off screen, it is hidden at once.
            if (visualStatus.IsVisible && showEffect)
            {
                toggle = SetVisibleWhenVisible(false);
                StartCoroutine(toggle);
            }
            else
            {
                SetVisibilityWhenInvisible(false);
            }
        }

        public void OnCurrentRespawn()
        {
            if(!gameObject.activeSelf)
            {
                return;
            }
            if (toggle != null)
            {
                StopCoroutine(toggle);
            }

            if (!IsVisible)
            {
                SetVisibilityWhenInvisible(true);
            }

            // Respawn always ends fully shown with _Blink on for immortalTime.
            StartCoroutine(SetImmortal());
        }

        public void Show(bool show)
        {
            if (toggle != null)
            {
                StopCoroutine(toggle);
            }

            if (visualStatus.IsVisible)
            {
                toggle = SetVisibleWhenVisible(show);
                StartCoroutine(toggle);
            }
            else
            {
                SetVisibilityWhenInvisible(show);
            }
        }

        /// <summary>
        /// Sets only the material value; unlike RevengeFlag, the GameObject stays active.
        /// </summary>
        private void SetVisibilityWhenInvisible(bool show)
        {
            curentState = show ? 1 : 0;
            TeamMaterial.SetFloat("_Cutoff", curentState);
            toggle = null;
        }

        private IEnumerator SetVisibleWhenVisible(bool show)
        {
            float additionalTime = playerProperties.fadeTime * (show ? (1f - curentState) : (curentState));
            float startFadeTime = Time.time;
            while ((Time.time - startFadeTime) < additionalTime)
            {
                if (show)
                {
                    // The offset resumes from the current value: fadeTime 1 and curentState 0.4
                    // give additionalTime 0.6, so the value runs from 0.4 to 1.0.
                    curentState = (Time.time - startFadeTime + (playerProperties.fadeTime - additionalTime)) /
                                  playerProperties.fadeTime;
                    TeamMaterial.SetFloat("_Cutoff", curentState);
                }
                else
                {
                    // Hiding from 0.4 gives additionalTime 0.4: at the start 1 - (0 + 0.6) / 1 =
                    // 0.4, and at the end 1 - (0.4 + 0.6) / 1 = 0.
                    curentState = 1 - ((Time.time - startFadeTime + (playerProperties.fadeTime - additionalTime)) /
                                       playerProperties.fadeTime);
                    TeamMaterial.SetFloat("_Cutoff", curentState);
                }

                yield return new WaitForEndOfFrame();
            }

            curentState = show ? 1 : 0;
            TeamMaterial.SetFloat("_Cutoff", curentState);
            toggle = null;
        }

        protected IEnumerator SetImmortal()
        {
            curentState = 1f;
            TeamMaterial.SetFloat("_Cutoff", curentState);
            TeamMaterial.SetFloat("_Blink", 1f);
            yield return new WaitForSeconds(networkProperties.immortalTime);
            TeamMaterial.SetFloat("_Blink", 0f);
        }
    }
}
