using Io.Player;
using Io.Player.Bot;
using Io.Player.Bot.Ai;
using UnityEngine;
using Xunit;

namespace Game.Tests.Player
{
    public class TuningTests : PlayerTest
    {
        [Fact]
        public void BotPlaysItsRecordedManoeuvreOnlyWhileItsConditionHolds()
        {
            var dive = ScriptableObject.CreateInstance<RecorderDirection>();
            dive.frameRate = 10;
            dive.count = 20;
            dive.directions = new Vector2[20];
            for (int i = 0; i < dive.count; i++)
            {
                dive.directions[i] = new Vector2(0, -1);
            }

            dive.moveType = RecorderDirection.MoveType.Directions;
            dive.speedModificator = Vector2.one;
            dive.executeWhenInvisible = true;
            dive.executeCondition = new[] { new RecorderDirection.ConditionChanced { chance = 1, chanceToExecute = 1, condition = RecorderDirection.Condition.IsEnemyNear } };
            dive.stopConditions = new RecorderDirection.ConditionChanced[0];
            PlayerPrefab<BotController>("Prefabs/Bots/PlayerBotTail", botProperties, networkProperties, botBrain, new[] { dive });
            StartMatch(1);
            WaitProtection();
            BasePlayer bot = Bots[0];
            bot.transform.position = Local.Position + new Vector2(40, 0);
            Host.RunFor(1.1f);
            Assert.Null(Get<RecorderDirection>(bot, "currentRecorder"));

            Local.transform.position = bot.Position + new Vector2(5, 0);
            Host.RunFor(1.3f);
            Assert.Same(dive, Get<RecorderDirection>(bot, "currentRecorder"));
            Assert.Equal(180f, bot.Rotation, 0);
            Local.transform.position = bot.Position + new Vector2(-40, 0);
            Host.RunFor(2.1f);
            Assert.Null(Get<RecorderDirection>(bot, "currentRecorder"));
        }
    }
}
