using System.IO;
using System.Threading;
using Io.Assets.Scripts.Helpers;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    public class InstantSettingsTests : GameTest
    {
        private static string SettingsPath
        {
            get { return DataPath("InstanteSettings.json"); }
        }

        [Fact]
        public void RemoteConfigOverwritesTheCachedSettingsAndIsKeptForTheNextStart()
        {
            File.WriteAllText(SettingsPath, "{\"disableCharacters\":[\"3\"],\"alternativeConfig\":\"a\"}");
            File.WriteAllText(DataPath("FirebaseRemoteConfig.json"), "{\"disableCharacters\":\"7, 9\",\"alternativeConfig\":\"b\",\"videoAdsType\":2}");

            InstantSettings.Load();
            Assert.Equal(new[] { "3" }, InstantSettings.CurrentSettings.disableCharacters);
            Assert.Equal("a", InstantSettings.CurrentSettings.alternativeConfig);

            Host.Frame();

            Assert.True(ServiceData.WaitFor(() => File.ReadAllText(SettingsPath).Contains("\"videoAdsType\":2")));
            Assert.Equal(new[] { "7", "9" }, InstantSettings.CurrentSettings.disableCharacters);
            Assert.Equal("b", InstantSettings.CurrentSettings.alternativeConfig);

            File.Delete(DataPath("FirebaseRemoteConfig.json"));
            SetStatic(typeof(InstantSettings), "instance", null);
            InstantSettings.Load();
            Assert.Equal(2, InstantSettings.CurrentSettings.videoAdsType);
            Assert.Equal(new[] { "7", "9" }, InstantSettings.CurrentSettings.disableCharacters);
        }

        [Fact]
        public void RemoteConfigIsTakenOnAFrame()
        {
            File.WriteAllText(DataPath("FirebaseRemoteConfig.json"), "{\"disableCharacters\":\"7\",\"alternativeConfig\":\"b\"}");
            InstantSettings.Load();

            Host.Frame();

            Assert.False(SpinWait.SpinUntil(() => InstantSettings.CurrentSettings.alternativeConfig == "b", 200));
            Assert.True(ServiceData.WaitFor(() => InstantSettings.CurrentSettings.alternativeConfig == "b"));
        }

        [Fact]
        public void MissingOrBrokenSettingsFileGivesTheDefaults()
        {
            InstantSettings.Load();
            Host.Frame();
            Assert.Equal(new[] { "46", "5", "6", "12", "25", "35", "45", "47" }, InstantSettings.CurrentSettings.disableCharacters);
            Assert.Equal(string.Empty, InstantSettings.CurrentSettings.alternativeConfig);

            File.WriteAllText(SettingsPath, "{\"disableCharacters\":");
            SetStatic(typeof(InstantSettings), "instance", null);
            InstantSettings.Load();
            Assert.Equal(8, InstantSettings.CurrentSettings.disableCharacters.Length);
            Assert.Contains(Host.Log, line => line.Contains("Failed to init Remove Config"));
        }
    }
}
