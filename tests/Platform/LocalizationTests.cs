using System.Collections.Generic;
using System.Globalization;
using Io.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Platform
{
    public class LocalizationTests : GameTest
    {
        private const string French = "<Localization><Font>Bahnschrift</Font><Culture>fr-FR</Culture>"
            + "<Buy size=\"30\">Acheter</Buy><Premium>Premium</Premium></Localization>";

        [Fact]
        public void LabelShowsItsKeysTextSizeAndFont()
        {
            Text buy = Label("Buy", null);
            Text warning = Label("Label", "ConnectionWarning");
            Text unknown = Label("NoSuchKey", null);

            Assert.Equal("Buy", buy.text);
            Assert.Equal(40, buy.fontSize);
            Assert.Equal("Arial.ttf", buy.font.name);
            Assert.Equal("No internet connection. Check your connection and try again.", warning.text);
            Assert.Equal(20, warning.fontSize);
            Assert.Equal(string.Empty, unknown.text);
            Assert.Equal(20, unknown.fontSize);
        }

        [Fact]
        public void ChosenLanguageGivesItsStringsFontAndCulture()
        {
            using (new LanguageFiles((SystemLanguage.French, French)))
            {
                LocalizationManager.ChangeLang("French");

                Assert.Equal("Acheter", LocalizationManager.GetString("Buy", out int size));
                Assert.Equal(30, size);
                Assert.Equal("Bahnschrift", LocalizationManager.GetFont().name);
                Assert.Equal("fr-FR", CultureInfo.CurrentCulture.Name);
                Assert.Equal(string.Empty, LocalizationManager.GetString("ConnectionWarning"));
            }
        }

        [Fact]
        public void LanguageWithoutItsFileGetsTheBundledEnglish()
        {
            using (new LanguageFiles((SystemLanguage.French, French)))
            {
                LocalizationManager.ChangeLang("French");
                LocalizationManager.ChangeLang("Ukrainian");

                Assert.Equal("Buy", LocalizationManager.GetString("Buy", out int size));
                Assert.Equal(40, size);
                Assert.Equal("Arial.ttf", LocalizationManager.GetFont().name);
                Assert.Equal("en-US", CultureInfo.CurrentCulture.Name);
            }
        }

        [Fact]
        public void ChineseVariantWithoutItsFileGetsChinese()
        {
            using (new LanguageFiles((SystemLanguage.Chinese, "<Localization><Font>def</Font><Culture>zh-CN</Culture><Buy>Goumai</Buy></Localization>")))
            {
                LocalizationManager.ChangeLang("ChineseTraditional");
                Assert.Equal("Goumai", LocalizationManager.GetString("Buy"));

                LocalizationManager.ChangeLang("ChineseSimplified");
                Assert.Equal("Goumai", LocalizationManager.GetString("Buy"));
                Assert.Equal(SystemLanguage.Chinese, LocalizationManager.loadedLang);
            }
        }

        [Fact]
        public void FirstUseInTheEnumsFirstLanguageGetsEnglish()
        {
            SetStatic(typeof(LocalizationManager), "loadedLang", default(SystemLanguage));
            GetStatic<Dictionary<string, string>>(typeof(LocalizationManager), "strings").Clear();

            using (new LanguageFiles())
            {
                LocalizationManager.ChangeLang("Afrikaans");

                Assert.Equal("Buy", LocalizationManager.GetString("Buy"));
            }
        }

        /// <summary>A scene's label: a LocalizationComponent whose child Text has the editor's size 20.</summary>
        private static Text Label(string name, string key)
        {
            Text text = null;
            Build<LocalizationComponent>(name, component =>
            {
                component.key = key;
                text = Ui<Text>("Text", component.transform);
                text.fontSize = 20;
            });
            return text;
        }
    }
}
