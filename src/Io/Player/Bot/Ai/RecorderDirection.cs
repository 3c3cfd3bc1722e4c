/*
 * Defines a ScriptableObject asset for a recorded bot movement: its playback rate, a path stored
 * as direction vectors or as angles, speed, time and deviation settings, and chanced conditions
 * for starting and stopping it. The static conditions table maps each Condition value to a
 * predicate on a BotController, so a condition is tested by looking up its function and calling it
 * with the bot.
 */
using System;
using System.Collections.Generic;
using Io.Player.Bot;
using UnityEngine;

namespace Io.Player.Bot.Ai
{
    public class RecorderDirection : ScriptableObject
    {
        public float frameRate;
        [Space(10)]
        public int count;
        public Vector2[] directions;
        public float[] angles;
        [Space(10)]
        public MoveType moveType;
        [Space(10)]
        public Vector2 speedModificator = new Vector2(0.5f, 1.5f);
        public int timeModificator = 1000;
        public Vector2 deviation = new Vector2(0.5f, 1f);
        [Space(10)]
        public ConditionChanced[] executeCondition;
        [Space(10)]
        public ConditionChanced[] stopConditions;
        [Space(10)]
        public bool executeWhenInvisible;

        public enum MoveType
        {
            Directions,
            Angles,
        }
        public enum Condition
        {
            Always,
            IsEnemyNear,
            NoEnemy,
            IsEnemy,
            IsEnemyNearOne,
            AfterSprint
        }
        /// <summary>
        /// Pairs a Condition, used as a key into conditions, with two chance values.
        /// </summary>
        [Serializable]
        public class ConditionChanced
        {
            public float chance;
            public Condition condition;
            public float chanceToExecute;
        }
        
        /// <summary>
        /// All six Condition members have an entry, so a lookup with any declared Condition value
        /// finds a predicate.
        /// </summary>
        public static readonly Dictionary<Condition, Func<BotController, bool>> conditions =
            new Dictionary<Condition, Func<BotController, bool>>()
            {
                {Condition.IsEnemyNear, (controller) =>
                {
                    int count = 0;
                    // Unlike IsEnemyNearOne, this loop does not skip the bot itself. If the bot is
                    // in allPlayers, it counts at distance zero whenever firstDistance is
                    // positive, so count >= 2 then means at least one other player is within
                    // range.
                    for (int i = 0; i < BasePlayer.allPlayers.Count; i++)
                        if (Vector2.Distance(controller.Position, BasePlayer.allPlayers[i].Position) <
                            controller.locationSettings.firstDistance)
                            count++;


                    return count >= 2;

                }},
                {Condition.Always, (controller) =>
                {
                    return true;
                }},
                {Condition.NoEnemy, (controller) =>
                {
                    // NoEnemy is the exact negation of IsEnemy, so for the same bot exactly one of
                    // the two holds.
                    return !controller.IsAnyEnemy();

                }},
                {Condition.IsEnemy, (controller) =>
                {
                    return controller.IsAnyEnemy();

                }},
                {Condition.IsEnemyNearOne, (controller) =>
                {
                    int count = 0;
                    for (int i = 0; i < BasePlayer.allPlayers.Count; i++)
                        if (BasePlayer.allPlayers[i] != controller && Vector2.Distance(controller.Position, BasePlayer.allPlayers[i].Position) < controller.locationSettings.firstDistance)
                            count++;


                    // The bot itself is skipped, so this holds with at least one other player
                    // inside firstDistance.
                    return count >= 1;

                }},                
                {Condition.AfterSprint, (controller) =>
                {
                    return controller.IsWasSprint();
                }}
            };
    }
}
