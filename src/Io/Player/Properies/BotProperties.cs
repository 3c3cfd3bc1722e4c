/*
 * Stores bot tuning numbers in a ScriptableObject asset: paired minimum and maximum times for
 * target changes and sprints, a score interval, and score and death chances, each with an editable
 * default.
 */
using UnityEngine;

namespace Io.Player.Properies
{
    public class BotProperties : ScriptableObject
    {
        [SerializeField]
        public float targetChangeTimeMin = 2;
        [SerializeField]
        public float targetChangeTimeMax = 5;
        [SerializeField]
        public float sprintDoTimeMin = 0.5f;
        [SerializeField]
        public float sprintDoTimeMax = 4;
        [SerializeField]
        public float timeToAddScore = 5;
        [SerializeField]
        public float addScoreChance = 0.25f;
        [SerializeField]
        public float deathChance = 0.05f;
    }
}
