/*
 * Hooks a click sound onto the Button on the same GameObject at Start; without a Button it does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Io.Sounds
{
    public class ButtonSound : MonoBehaviour
    {
        [SerializeField] private AudioClip clip;

        private void Start()
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
               // With no clip assigned, the shared UiClick sound plays.
               if(clip == null)
                button.onClick.AddListener(() => { SoundManager.Play(SoundType.UiClick); });
                else
                button.onClick.AddListener(() => { SoundManager.Play(clip); });
            }
        }
    }
}
