/*
 * Handles the info screen's buttons. They return to the main menu, open the rate panel, load the
 * tutorial scene, send a social like after the click sound and open a prefilled report mail.
 */
using Io.Ads;
using Io.Sounds;
using Io.SocialExtentions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;


namespace Io.UI.Main
{
    public class InfoPanel :  MonoBehaviour
    {
        private static System.Action afn = null;
        
        public void Back()
        {
            SoundManager.Play(SoundType.UiClick);
            UILayout.SetLayoutActive(UILayout.Layout.MainMenu, true);
            UILayout.SetLayoutActive(UILayout.Layout.Info, false);
        }

        public void Rate()
        {
            SoundManager.Play(SoundType.UiClick);
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Rate");
            RatePanel.Show(true, true);
        }

        public void Tutorial()
        {
            SoundManager.Play(SoundType.UiClick);
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Tutorial");
            LoadingPanel.Instance.Show(true);
        }

        public void Like()
        {
            AnaliticsManager.LogAnaliticsEvent(GoogleAnaliticEvent.MainMenu, "ButtonPressed", "Button", "Like");
            StartCoroutine(PlaySoundAndClick(FacebookManager.Like));
        }

        public void Report()
        {
            // Opens the mail client with a prefilled subject and body.
            Application.OpenURL("mailto:help@studio.example?subject=Report&body=Write%20us%20your%20problems%20and%20suggestion");
        }

        /// <summary>
        /// The Escape key, which is also the Android back button, does the same as the Back button
        /// while this panel is active.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Back();
            }
        }
        
        /// <summary>
        /// Waits a quarter second in real time, unaffected by timeScale, so the click sound plays
        /// before the action runs.
        /// </summary>
        private System.Collections.IEnumerator PlaySoundAndClick(System.Action click)
        {
            SoundManager.Play(SoundType.UiClick);
            yield return new WaitForSecondsRealtime(0.25f);
            click();
        }
    }
}
