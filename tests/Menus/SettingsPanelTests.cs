using GooglePlayGames;
using Io.Helpers.SaveSystem;
using Io.UI;
using Io.UI.Main;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menus
{
    public class SettingsPanelTests : MenuTest
    {
        private readonly Sprite on = Art("On"), off = Art("Off"), enabled = Art("Enabled"), disabled = Art("Disabled");
        private readonly Sprite connected = Art("Connected"), disconnected = Art("Disconnected");
        private readonly Color grey = new Color(.7f, .7f, .7f);
        private SettingsPanel settings;

        private SettingsPanel OpenSettings()
        {
            Screen<UILayout>(UILayout.Layout.MainMenu);
            settings = Screen<SettingsPanel>(UILayout.Layout.Settings, s =>
            {
                Set(s, "soundImg", Ui<Image>("Sound", s.transform));
                Set(s, "soundSprOn", on);
                Set(s, "soundSprOff", off);
                Set(s, "leftControll", Ui<Image>("Left", s.transform).gameObject);
                Set(s, "rightControll", Ui<Image>("Right", s.transform).gameObject);
                Set(s, "controllEnb", enabled);
                Set(s, "controllDis", disabled);
                Set(s, "switchSprOn", on);
                Set(s, "switchSprOff", off);
                foreach (string name in new[] { "dailyRew", "bonusRew", "enemyRew" })
                {
                    Image row = Ui<Image>(name, s.transform);
                    Ui<Image>("Switch", row.transform);
                    Ui<Text>("Label", row.transform);
                    Set(s, name, row.gameObject);
                }

                Set(s, "connectedButton", Ui<Image>("Connect", s.transform));
                Set(s, "connectedIndicator", Ui<Text>("State", s.transform));
                Set(s, "connectedSprite", connected);
                Set(s, "disconectedSprite", disconnected);
            });
            UILayout.SetLayoutActive(UILayout.Layout.Settings);
            Host.Frame();
            return settings;
        }

        private T Field<T>(string name)
        {
            return Get<T>(settings, name);
        }

        private Sprite Switch(string row)
        {
            return Field<GameObject>(row).transform.GetChild(0).GetComponent<Image>().sprite;
        }

        [Fact]
        public void SwitchesShowAndFlipTheSavedPrefs()
        {
            Saver.SetPrefsBool("enemyRew", false);
            OpenSettings();

            Assert.Same(on, Field<Image>("soundImg").sprite);
            Assert.Same(enabled, Field<GameObject>("leftControll").GetComponent<Image>().sprite);
            Assert.Same(disabled, Field<GameObject>("rightControll").GetComponent<Image>().sprite);
            Assert.Same(on, Switch("dailyRew"));
            Assert.Same(off, Switch("enemyRew"));
            Assert.Equal(grey, Field<GameObject>("enemyRew").GetComponent<Image>().color);
            Assert.Equal("Disconnected", Field<Text>("connectedIndicator").text);

            settings.OnSoundSwitch();
            Assert.False(Saver.GetPrefsBool("audio"));
            Assert.Same(off, Field<Image>("soundImg").sprite);
            Assert.False(Sounding(Click));
            settings.OnSoundSwitch();
            Assert.True(Sounding(Click));

            settings.OnLeftControll();
            Assert.False(Saver.GetPrefsBool("normalControll"));
            Assert.Same(disabled, Field<GameObject>("leftControll").GetComponent<Image>().sprite);
            Assert.Same(enabled, Field<GameObject>("rightControll").GetComponent<Image>().sprite);
            settings.OnNormalControll();
            Assert.True(Saver.GetPrefsBool("normalControll"));

            settings.OnDaylySwitch();
            settings.OnBonusSwitch();
            settings.OnEnemieSwitch();
            Assert.False(Saver.GetPrefsBool("dailyRew"));
            Assert.False(Saver.GetPrefsBool("bonusRew"));
            Assert.True(Saver.GetPrefsBool("enemyRew"));
            Assert.Same(off, Switch("dailyRew"));
            Assert.Equal(grey, Field<GameObject>("bonusRew").transform.GetChild(1).GetComponent<Text>().color);
            Assert.Equal(Color.white, Field<GameObject>("enemyRew").GetComponent<Image>().color);

            Host.PressKey(KeyCode.Escape);
            Host.Frame();
            Assert.True(Shown(UILayout.Layout.MainMenu));
            Assert.False(Shown(UILayout.Layout.Settings));
        }

        [Fact]
        public void ConnectSignsInAndThenSignsOut()
        {
            OpenSettings();

            settings.Connect();

            Assert.True(PlayGamesPlatform.Instance.IsAuthenticated());
            Assert.Equal("Connected", Field<Text>("connectedIndicator").text);
            Assert.Same(connected, Field<Image>("connectedButton").sprite);

            settings.Connect();

            Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());
            Assert.Equal("Disconnected", Field<Text>("connectedIndicator").text);
            Assert.Same(disconnected, Field<Image>("connectedButton").sprite);
            Assert.True(Saver.GetCurrenetSave().isLogIn);
        }
    }
}
