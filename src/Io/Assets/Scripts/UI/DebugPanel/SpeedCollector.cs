/*
 * Debug form for the classic and pro player and bot speeds and the bubble speed. Start fills each
 * field from GameSettings.Loaded and hooks up its plus and minus buttons. Apply parses all fields
 * back into the settings and then asks GameManager to apply the new speeds.
 */
using Io.Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Io.Assets.Scripts.UI.DebugPanel
{
    public class SpeedCollector : MonoBehaviour
    {
        // Classic
        public InputField playerCl;
        public InputField botCl;
        //pro
        public InputField playerPro;
        public InputField botPro;
        
        public InputField bubble;
        public InputField zoom;

        private void Start()
        {
            playerCl .text = GameSettings.Loaded.classicPlayerSpeed.ToString();
            botCl    .text = GameSettings.Loaded.classicBotSpeed   .ToString();
            playerPro.text = GameSettings.Loaded.proPlayerSpeed.ToString();
            botPro.text = GameSettings.Loaded.proBotSpeed.ToString();
            bubble   .text = GameSettings.Loaded.bubbleSpeed.ToString();

            CreateButtons(playerCl);
            CreateButtons(botCl);
            CreateButtons(playerPro);
            CreateButtons(botPro);
            CreateButtons(bubble);
        }

        public void Apply()
        {
            // Fields are parsed in order; int.Parse throws on text that isn't a whole number,
            // leaving the earlier settings already written and UpdateSpeeds not called.
            GameSettings.Loaded.classicPlayerSpeed = int.Parse(playerCl.text);
            GameSettings.Loaded.classicBotSpeed = int.Parse(botCl.text);
            GameSettings.Loaded.proPlayerSpeed = int.Parse(playerPro.text);
            GameSettings.Loaded.proBotSpeed = int.Parse(botPro.text);
            GameSettings.Loaded.bubbleSpeed = int.Parse(bubble.text);

            //update settings
            GameManager.Instance.UpdateSpeeds();
        }

        private void CreateButtons(InputField field)
        {
            // The field's first two Button children in hierarchy order act as +1 and -1; a field
            // with fewer than two Button children makes this throw.
            Button[] buttons = field.transform.GetComponentsInChildren<Button>();
            // Each lambda captures its own field, so each button pair steps only that field.
            buttons[0].onClick.AddListener(() =>
            {
                int value = int.Parse(field.text);
                field.text = (value + 1).ToString();
            });
            
            buttons[1].onClick.AddListener(() =>
            {
                int value = int.Parse(field.text);
                field.text = (value - 1).ToString();
            });
        }
    }
}
