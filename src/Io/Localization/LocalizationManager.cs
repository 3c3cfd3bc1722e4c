/*
 * Keeps one language's strings, optional font sizes, font and culture in static tables that are
 * filled from an XML file in StreamingAssets. The static constructor loads the system language,
 * and ChangeLang loads a named one. If a load fails, both fall back to Chinese for the Chinese
 * variants, Russian for Ukrainian, Belarusian and Russian, and English for everything else.
 * Components read the tables through GetString and GetFont, so a change of language only shows in
 * text that is set again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using UnityEngine;

namespace Io.Localization
{
    public class LocalizationManager
    {
        /// <summary>
        /// Set only by a successful load, so it names the language the tables currently hold.
        /// </summary>
        public static SystemLanguage loadedLang;
        static Dictionary<string, string> strings;
        static Dictionary<string, int> sizes;
        static Font font;

        static LocalizationManager()
        {
            strings = new Dictionary<string, string>();
            sizes = new Dictionary<string, int>();
            if (!UpdateLanguage(Application.systemLanguage))
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.ChineseSimplified:
                    case SystemLanguage.ChineseTraditional:
                    case SystemLanguage.Chinese:
                        UpdateLanguage(SystemLanguage.Chinese);
                        break;
                    case SystemLanguage.Ukrainian:
                    case SystemLanguage.Belarusian:
                    case SystemLanguage.Russian:
                        UpdateLanguage(SystemLanguage.Russian);
                        break;
                    default:
                        UpdateLanguage(SystemLanguage.English);
                        break;
                }
            }
        }

        public static string GetString(string name)
        {
            int size;
            return GetString(name, out size);
        }

        /// <summary>
        /// An unknown name returns an empty string with size 0. A known name without a size
        /// attribute also returns size 0.
        /// </summary>
        public static string GetString(string name, out int size)
        {
            string value;
            if (strings.TryGetValue(name, out value))
            {
                sizes.TryGetValue(name, out size);
                return value;
            }
            size = 0;
            return string.Empty;
        }

        /// <summary>
        /// Example: text "Score: #", mask "#" and translation "10" give "Score: 10". An empty or
        /// null mask returns just the translation.
        /// </summary>
        public static string CalcMask(string text, string translation, string mask)
        {
            if (!string.IsNullOrEmpty(mask))
            {
                text = text.Replace(mask, translation);
                return text;
            }
            return translation;
        }

        public static Font GetFont()
        {
            return font;
        }

        public static void ChangeLang(string lang)
        {
            // Enum.Parse throws on a name that is not a SystemLanguage member.
            var newLang = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang);
            if (!UpdateLanguage(newLang))
            {
                switch (newLang)
                {
                    case SystemLanguage.ChineseSimplified:
                    case SystemLanguage.ChineseTraditional:
                    case SystemLanguage.Chinese:
                        UpdateLanguage(SystemLanguage.Chinese);
                        break;
                    case SystemLanguage.Ukrainian:
                    case SystemLanguage.Belarusian:
                    case SystemLanguage.Russian:
                        UpdateLanguage(SystemLanguage.Russian);
                        break;
                    default:
                        UpdateLanguage(SystemLanguage.English);
                        break;
                }
            }
        }

        private static bool UpdateLanguage(SystemLanguage newLanguage)
        {
            // Loaded only while the tables hold it: a failed load clears them, and on first use
            // the enum's default value names no loaded language.
            if (loadedLang == newLanguage && strings.Count != 0)
                return true;
            var result = LoadStrings(newLanguage);
            if (!result)
                return false;
            // The XML entry "Font" holds either a font path under Resources/Fonts or "def" for the
            // built-in Arial.
            var fontName = GetString("Font");
            if (fontName != "def")
                font = Resources.Load<Font>("Fonts/" + fontName);
            else
                font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            // The current thread's culture comes from the "Culture" entry, so number and date
            // formatting follow the language.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(GetString("Culture"));
            return true;
        }

        private static bool LoadStrings(SystemLanguage lang)
        {
            // The tables are cleared before the request, so a failed load leaves them empty.
            strings.Clear();
            sizes.Clear();
            var request = new WWW(string.Format("{0}/Localizations/{1}.xml", Application.streamingAssetsPath, lang));
            // Blocks the calling thread until the request finishes, and returns false as soon as
            // an error appears.
            while (!request.isDone) { if (request.error != null) return false; }
            // A missing file fails the load, so the caller falls back to Chinese, Russian or
            // English; those take the bundled English below instead.
            if (request.error != null && lang != SystemLanguage.Chinese && lang != SystemLanguage.Russian && lang != SystemLanguage.English)
                return false;
            XDocument doc;
            try
            {
                doc = XDocument.Parse(request.text);
            }
            catch (Exception)
            {
                // Text that is not valid XML is replaced by the bundled English resource.
                doc = XDocument.Parse(Resources.Load<TextAsset>("English").text);
            }
            if (doc.Root == null)
                return false;
            foreach (var element in doc.Root.Elements())
            {
                var elementName = element.Name.LocalName;
                var elementValue = element.Value;
                // Each root child element becomes one entry, keyed by its element name. A repeated
                // name makes Add throw.
                strings.Add(elementName, elementValue);
                var sizeAttribute = element.Attribute("size");
                if (sizeAttribute != null)
                    sizes.Add(elementName, int.Parse(sizeAttribute.Value));
            }
            loadedLang = lang;
            return true;
        }
    }
}
