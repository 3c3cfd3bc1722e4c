/*
 * Stores player movement, sprint, rotation, tail and fade tuning values as a ScriptableObject
 * asset.
 */
using UnityEngine;

namespace Io.Player.Properies
{
    public class PlayerProperties : ScriptableObject
    {
        /// <summary>
        /// Each Range attribute only limits the inspector slider; values assigned from code to
        /// these public fields are not clamped, so readers should not assume the bounds hold.
        /// </summary>
        [Range(0, 120)]
        [SerializeField]
        public float speed = 58;

        [Range(0, 10)]
        [SerializeField]
        public float sprintCoef = 3.5f;

        [Range(0, 10)]
        [SerializeField]
        public float sprintTime = 0.2f;

        [Range(0, 10)]
        [SerializeField]
        public float sprintRollback = 2;

        [Range(0, 1.5f)]
        [SerializeField]
        public float rotationSpeed = 0.4f;

        [Range(0, 1.5f)]
        [SerializeField]
        public float rotationSprintSpeed = 0.1f;

        [Range(0, 180)]
        [SerializeField]
        public float maxTailAngle = 30;

        [Range(0, 2)]
        [SerializeField]
        public float tailChainDistanceMin = 0.1f;

        [Range(0, 2)]
        [SerializeField]
        public float tailChainDistanceMax = 0.75f;

        [Range(0, 5)]
        [SerializeField]
        public float fadeTime = 1;
    }
}
