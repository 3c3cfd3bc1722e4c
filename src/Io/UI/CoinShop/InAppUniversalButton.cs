/*
 * Builds one element of a purchase pack as a button by copying a stored visual preset onto a
 * shared background image and text. Init dispatches on the element's reward kind, picking for
 * numeric rewards the preset whose value is nearest; character rewards instead spawn a character
 * cell and hide the background. CollectButtons, run from the inspector context menu, fills the
 * serialized presets array from the children of content by reading their names, image rects and
 * name text, and Init relies on those presets at runtime.
 */
using Io.Ads;
using Io.Ads.Packages;
using Io.Localization;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Io.UI.CoinShop
{
    public class InAppUniversalButton : MonoBehaviour
    {
        /// <summary>
        /// One preset: a reward kind and value used for nearest matching, plus the sprite, rects
        /// and font size copied from a template child.
        /// </summary>
        [System.Serializable]
        public class InAppButton
        {
            public ElementReward reward;

            public Vector2 imagePosition;
            public Vector2 imageSize;

            //TEXT
            public Vector2 textPosition;
            public Vector2 textSize;
            public int textFontSize;

            //DEPENDS ON REWARDTYPE
            public Sprite image;

            //DEPENDS ON REWARDTYPE
            public int value;

            //DEPENDS ON REWARD TYPE
            public string textLocalizationKey;
        }

        [SerializeField] InAppButton[] buttons;

        [Space(10)]
        [SerializeField] GameObject newCharCell;
        /// <summary>
        /// Local position, z rotation and uniform scale given to the spawned character cell.
        /// </summary>
        [SerializeField] Vector2 charPos;
        [SerializeField] float charRot;
        [SerializeField] float charScale;

        [Space(10)]
        [SerializeField] Image backImage;

        [Space(10)]
        [SerializeField] Text text;

        [Space(10)]
        [SerializeField] GameObject plus;
        /// <summary>
        /// Template cloned under this object for boost rewards instead of reusing text.
        /// </summary>
        [SerializeField] GameObject boostText;

        /// <summary>
        /// Parent of the template children that CollectButtons reads.
        /// </summary>
        public Transform content;

        public void Init(PackElement element, bool isLast)
        {
            switch (element.reward)
            {
                case ElementReward.Premium:
                    // First throws if no Premium preset exists; the localized font size replaces
                    // the preset's only when positive.
                    InitFrom(buttons.First(b => b.reward == ElementReward.Premium));
                    text.text = LocalizationManager.GetString("Premium", out int fontSize);

                    if (fontSize > 0)
                        text.fontSize = fontSize;

                    break;

                case ElementReward.Character:
                    InitChar(element.value);
                    break;

                case ElementReward.Level:
                    // For a value of "5" the preset nearest 5 is used, and the label becomes "+LVL
                    // 5" at a fixed size of 47, overriding any localized text from InitFrom.
                    InitFrom(ReturnClosest(element.reward, int.Parse(element.value)));
                    text.text = "+LVL " + element.value;
                    text.fontSize = 47;
                    break;

                case ElementReward.Coins:
                    InitFrom(ReturnClosest(element.reward, int.Parse(element.value)));
                    text.text = element.value;
                    text.fontSize = 55;
                    break;
                case ElementReward.Modificator:
                    InitFrom(ReturnClosest(element.reward, int.Parse(element.value)));
                    // Unlike the other numeric cases, the font size stays as InitFrom set it.
                    text.text = element.value + "<size=30> </size>x";
                    break;

                case ElementReward.Boost:
                    InitFrom(ReturnClosest(element.reward, int.Parse(element.value)));
                    // The clone's scale is reset to 1, while the shared text keeps whatever
                    // InitFrom wrote.
                    Text newBoostText = Instantiate(boostText, transform).GetComponent<Text>();
                    newBoostText.transform.localScale = new Vector3(1, 1, 1);
                    newBoostText.text = element.value + "X";

                    break;
            }

            // The plus sign is hidden on the last element of the pack.
            if (isLast)
                plus.gameObject.SetActive(false);
        }

        /// <summary>
        /// Filters presets by reward and sorts by distance; with presets 100, 500 and 1000 and a
        /// value of 700 the distances are 600, 200 and 300, so 500 wins. OrderBy is stable, so ties
        /// go to the earlier preset, and a reward with no preset falls back to buttons[0].
        /// </summary>
        private InAppButton ReturnClosest(ElementReward reward, int value)
        {
            var button = buttons.Where(r => r.reward == reward).OrderBy(r => Mathf.Abs(r.value - value)).FirstOrDefault();

            if (button == null)
                button = buttons[0];

            return button;
        }

        private void InitFrom(InAppButton button)
        {
            backImage.sprite = button.image;
            backImage.rectTransform.anchoredPosition = button.imagePosition;
            backImage.rectTransform.sizeDelta = button.imageSize;


            text.rectTransform.anchoredPosition = button.textPosition;
            text.rectTransform.sizeDelta = button.textSize;
            text.fontSize = button.textFontSize;

            // A localization key replaces the text copied from the preset, and its font size too
            // when the key gives one.
            if (!string.IsNullOrEmpty(button.textLocalizationKey))
            {
                text.font = LocalizationManager.GetFont();
                text.text = LocalizationManager.GetString(button.textLocalizationKey, out int fontSize);
                text.fontSize = fontSize > 0 ? fontSize : button.textFontSize;
            }
        }

        void InitChar(string value)
        {
            // The cell's id is set before SetChar runs, and the background is disabled so only the
            // character shows.
            GameObject character = Instantiate(newCharCell, transform);
            character.transform.localPosition = charPos;
            character.transform.localEulerAngles = new Vector3(0, 0, charRot);
            character.transform.localScale = new Vector3(charScale, charScale, charScale);
            NewCharacterCell cell = character.GetComponent<NewCharacterCell>();
            cell.id = value;
            cell.SetChar(false);
            backImage.enabled = false;
        }

        [ContextMenu("Load buttons")]
        public void CollectButtons()
        {
            // Replaces the whole array. Names are checked in order Stars, Lvl, x, Premium, Boost;
            // Premium and Boost presets keep a value of 0, so ReturnClosest always picks the first
            // Boost preset. Every child needs an "Image" child with an Image and a "Name" child
            // with a Text.
            buttons = new InAppButton[content.childCount];

            for (int i = 0; i < content.childCount; i++)
            {
                var child = content.GetChild(i).gameObject;

                buttons[i] = new InAppButton();


                if (child.name.Contains("Stars"))
                {
                    buttons[i].reward = ElementReward.Coins;
                    buttons[i].value = int.Parse(child.name.Replace("Stars", string.Empty));
                }

                else if (child.name.Contains("Lvl"))
                {
                    buttons[i].reward = ElementReward.Level;
                    buttons[i].value = int.Parse(child.name.Replace("Lvl", string.Empty));
                }

                else if (child.name.Contains("x"))
                {
                    buttons[i].reward = ElementReward.Modificator;
                    buttons[i].value = int.Parse(child.name.Replace("x", string.Empty));
                }
                else if (child.name.Contains("Premium"))
                {
                    buttons[i].reward = ElementReward.Premium;
                }
                else if (child.name.Contains("Boost"))
                {
                    buttons[i].reward = ElementReward.Boost;
                }

                var file = child.transform.Find("Image").GetComponent<Image>();
                buttons[i].image = file.sprite;
                buttons[i].imagePosition = file.rectTransform.anchoredPosition;
                buttons[i].imageSize = file.rectTransform.sizeDelta;

                var textField = child.transform.Find("Name").GetComponent<Text>();
                buttons[i].textFontSize = textField.fontSize;
                buttons[i].textPosition = textField.rectTransform.anchoredPosition;
                buttons[i].textSize = textField.rectTransform.sizeDelta;

                // The key is stored only when the Name child carries a LocalizationComponent,
                // which is what makes InitFrom swap in localized text.
                var localizationComponent = child.transform.Find("Name").GetComponent<LocalizationComponent>();

                if (localizationComponent != null)
                    buttons[i].textLocalizationKey = localizationComponent.key;
            }
        }
    }
}
