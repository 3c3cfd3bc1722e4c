/*
 * Debug row that shows the level WeaponHelper gives for a typed nose value. The plus and minus
 * buttons step the nose text by one, and that text change fires onValueChanged, which recomputes
 * the level.
 */
using Io.Player;
using UnityEngine;
using UnityEngine.UI;

namespace Io.Assets.Scripts.UI.DebugPanel
{
    public class NoseToLevel : MonoBehaviour
    {
        public InputField noseInput;
        public InputField levelInput;

        public Button plus;
        public Button minus;

        public void Start()
        {
            noseInput.onValueChanged.AddListener(Call);

            plus.onClick.AddListener(CallPlus);
            minus.onClick.AddListener(CallMinus);
        }

        private void CallMinus()
        {
            // int.Parse throws on empty or non-numeric text, so the buttons do nothing while the
            // field holds such text.
            int nose = int.Parse(noseInput.text);

            noseInput.text = (nose - 1).ToString();

        }

        private void CallPlus()
        {
            int nose = int.Parse(noseInput.text);

            noseInput.text = (nose + 1).ToString();
        }

        private void Call(string noseText)
        {
            // On empty or non-numeric text int.Parse throws, so the level field keeps its last
            // value.
            int nose = int.Parse(noseText);

            levelInput.text = WeaponHelper.GetLevelForNose(nose).ToString();
        }
    }
}
