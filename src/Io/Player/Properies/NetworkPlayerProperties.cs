/*
 * Holds shared player settings as a ScriptableObject asset: team sprites and colours,
 * stabilisation coefficients, immortality time and the respawn time range. Inspector sliders are
 * limited by the Range attributes.
 */
using UnityEngine;

namespace Io.Player.Properies
{
    public class NetworkPlayerProperties : ScriptableObject
    {
        [SerializeField]
        public Team[] teams;

        [Range(0,10)]
        [SerializeField]
        public float stabilisationSpeedCoef = 0.25f;
        [Range(0, 10)]
        [SerializeField]
        public float stabilizationTurnCoef = 25;
        [Range(0, 10)]
        [SerializeField]
        public float immortalTime = 3;
        [Range(0, 10)]
        [SerializeField]
        public float minRespawnTime = 5;
        /// <summary>
        /// This slider runs to 30, while `minRespawnTime` is capped at 10.
        /// </summary>
        [Range(0, 30)]
        [SerializeField]
        public float maxRespawnTime = 10;

        /// <summary>
        /// Serializable, so the `teams` array can be edited in the inspector.
        /// </summary>
        [System.Serializable]
        public class Team
        {
            [SerializeField]
            public Sprite sprite;
            [SerializeField]
            public Color color;
        }

    }
}
