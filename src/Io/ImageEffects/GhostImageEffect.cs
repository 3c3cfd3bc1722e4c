/*
 * Each rendered frame is blitted through the assigned material after its _bwBlend and _scale
 * properties are set from blend and scale. This also runs in edit mode.
 */
using UnityEngine;

namespace Io.ImageEffects
{
    [ExecuteInEditMode]
    public class GhostImageEffect : MonoBehaviour
    {
        [SerializeField]
        Material mat;
        public float blend = 0.5f;
        public float scale = 1.03f;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            mat.SetFloat("_bwBlend", blend);
            mat.SetFloat("_scale", scale);
            Graphics.Blit(source, destination, mat);
        }
    }
}
