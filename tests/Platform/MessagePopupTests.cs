using Io.Localization;
using Io.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Platform
{
    public class MessagePopupTests : GameTest
    {
        [Fact]
        public void PlayingOfflineShowsTheConnectionWarning()
        {
            Host.RegisterPrefab("UIPrefabs/DefaultCanvas", Inactive("DefaultCanvas").AddComponent<Canvas>().gameObject);
            Host.RegisterPrefab("UIPrefabs/MessagePanel", MessagePanelParts(Inactive("MessagePanel")).gameObject);
            var menuObject = new GameObject("MainMenu");
            menuObject.SetActive(false);
            Set(menuObject.AddComponent<MainMenu>(), "nameField", Ui<InputField>("Name"));
            Application.internetReachability = NetworkReachability.NotReachable;

            menuObject.GetComponent<MainMenu>().StartGame();

            MessagePanel panel = Object.FindObjectOfType<MessagePanel>();
            Assert.Equal("DefaultCanvas(Clone)", panel.transform.parent.name);
            Assert.Equal(string.Empty, Get<Text>(panel, "title").text);
            Text message = Get<Text>(panel, "message");
            Assert.Equal("No internet connection. Check your connection and try again.", message.text);
            Assert.Equal(24, message.fontSize);
            Assert.Same(LocalizationManager.GetFont(), message.font);
            Assert.True(Get<Button>(panel, "closeButton").gameObject.activeSelf);
            Assert.False(Get<Transform>(panel, "loading").gameObject.activeSelf);

            MessagePanel.Hide();
            Assert.False(panel.gameObject.activeSelf);
        }

        [Fact]
        public void AWaitMessageSpinsWithoutACloseButtonUntilHidden()
        {
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            MessagePanel panel = MessagePanelParts(Inactive("MessagePanel", canvas.transform));
            panel.gameObject.SetActive(true);
            MessagePanel copy = MessagePanelParts(new GameObject("Copy"));
            Host.Frame();
            Assert.False(panel.gameObject.activeSelf);
            Assert.True(copy == null);

            MessagePanel.Show("Cloud save", "Loading", 40, true);
            Time.timeScale = 0f;
            Host.Frame();

            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("Cloud save", Get<Text>(panel, "title").text);
            Assert.Equal(40, Get<Text>(panel, "message").fontSize);
            Assert.False(Get<Button>(panel, "closeButton").gameObject.activeSelf);
            Assert.Equal(357f, Get<Transform>(panel, "loading").localEulerAngles.z, 2);
            MessagePanel.Hide();
            Assert.False(panel.gameObject.activeSelf);
        }

        private static GameObject Inactive(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
