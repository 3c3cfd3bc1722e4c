/*
 * In Awake, fills the Text with the string for key, which defaults to the GameObject's name, and
 * applies the current language's font. A size of 0 means the entry has no size attribute, so the
 * prefab's font size is kept.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Io.Localization
{
    public class LocalizationComponent : MonoBehaviour
    {
        [SerializeField]
        public string key;
        [SerializeField]
        public Text text;
        int defaultSize;

        public void Awake()
        {
			
            if (text == null)
                text = GetComponentInChildren<Text>();
            defaultSize = text.fontSize;
            if (string.IsNullOrEmpty(key))
                key = gameObject.name;
            text.font = LocalizationManager.GetFont();
            int newSize;
            text.text = LocalizationManager.GetString(key, out newSize);
            text.fontSize = newSize == 0 ? defaultSize : newSize;
        }
    }
}
