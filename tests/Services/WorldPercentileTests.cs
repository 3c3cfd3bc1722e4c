using System;
using System.IO;
using System.Threading;
using Io;
using Io.Assets.Scripts.Helpers;
using Io.Helpers.SaveSystem;
using Io.Location.Arenas;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    public class WorldPercentileTests : GameTest
    {
        private const string Histograms = "'Scores151':{'ClassicScores':{'f':0,'10':3,'20':5,'30':2},'SmashScores':{'5':1,'50':1},'ProScores':{'7':4}}";

        /// <summary>The menu's backend object signs in, and the histograms are loaded and cached for the day.</summary>
        private static void Connect()
        {
            ServiceData.WriteDatabase("{" + Histograms + "}");
            GameSettings.Load();
            Build<DatabaseReports>("DatabaseReports");
            Host.Frame();
            Assert.True(ServiceData.WaitFor(() => Saver.GetCurrenetSave().lastLoadResultTime != 0));
        }

        private static float Percentile(Mode mode, int score, out bool found)
        {
            return ScoreManager.GetResult(mode, score, out found);
        }

        private static long ClassicCount(string score)
        {
            JToken count = JObject.Parse(ServiceData.ReadDatabase())["Scores151"]["ClassicScores"][score];
            return count == null ? 0 : (long)count;
        }

        [Fact]
        public void BestScoreIsRatedAgainstTheWorldHistogramOfItsMode()
        {
            bool found;
            Assert.Equal(0f, Percentile(Mode.Classic, 20, out found));
            Assert.False(found);

            Connect();

            Assert.Equal(0.8f, Percentile(Mode.Classic, 20, out found), 3);
            Assert.True(found);
            Assert.Equal(0.8f, Percentile(Mode.Team3, 25, out found), 3);
            Assert.Equal(0.5f, Percentile(Mode.Smash, 20, out found), 3);
            Assert.Equal(1f, Percentile(Mode.Classic1, 7, out found), 3);
            Assert.Equal(0f, Percentile(Mode.Classic, 5, out found));
            Assert.False(found);
            Assert.Equal(0f, Percentile(Mode.Offline, 100, out found));
            Assert.False(found);
        }

        [Fact]
        public void HistogramIsReadFromTheDayCacheUntilADayHasPassed()
        {
            Connect();
            ServiceData.WriteDatabase("{'Scores151':{'ClassicScores':{'10':1},'SmashScores':{'5':1},'ProScores':{'7':1}}}");
            File.WriteAllText(DataPath("SavedResults14.json"), "{}");
            SetStatic(typeof(ScoreManager), "databaseScore", null);

            ScoreManager.GetScores();

            bool found;
            Assert.Equal(0.8f, Percentile(Mode.Classic, 20, out found), 3);
            Assert.False(File.Exists(DataPath("SavedResults14.json")));

            Saver.GetCurrenetSave().lastLoadResultTime = DateTime.UtcNow.AddDays(-1.5).Ticks;
            ScoreManager.GetScores();
            Assert.True(ServiceData.WaitFor(() => Percentile(Mode.Classic, 10, out found) == 1f));
        }

        [Fact]
        public void HistogramFromTheServerIsTakenOnAFrame()
        {
            Connect();
            long loaded = Saver.GetCurrenetSave().lastLoadResultTime;
            Saver.GetCurrenetSave().lastLoadResultTime = DateTime.UtcNow.AddDays(-1.5).Ticks;

            ScoreManager.GetScores();

            Assert.False(SpinWait.SpinUntil(() => Saver.GetCurrenetSave().lastLoadResultTime > loaded, 200));
            Assert.True(ServiceData.WaitFor(() => Saver.GetCurrenetSave().lastLoadResultTime > loaded));
        }

        [Fact]
        public void NewBestMovesOnePlayerCountOnceADay()
        {
            Connect();

            ScoreManager.UploadNewResult("ClassicScores", 25, 20);
            Assert.Equal(4, ClassicCount("20"));
            Assert.Equal(1, ClassicCount("25"));

            ScoreManager.UploadNewResult("ClassicScores", 30, 25);
            Assert.Equal(1, ClassicCount("25"));
            Assert.Equal(2, ClassicCount("30"));

            Saver.GetCurrenetSave().lastUpLoadResultTime = DateTime.UtcNow.AddDays(-2).Ticks;
            ScoreManager.UploadNewResult("ClassicScores", 30, 0);
            Assert.Equal(3, ClassicCount("30"));
            Assert.Equal(1, ClassicCount("25"));
        }
    }
}
