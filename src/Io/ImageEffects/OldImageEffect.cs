/*
 * Caches Camera.main in a static field on first use. Enable switches that camera off and Disable
 * switches it back on. VisualStatus falls back to this camera when Camera.main is null.
 */
using UnityEngine;

namespace Io.ImageEffects
{
    [ExecuteInEditMode]
    public class OldImageEffect : MonoBehaviour
    {
        [SerializeField]
        Material mat;
        bool writeOld;
        Texture2D oldTexture;
        
        static OldImageEffect imageEffect;
        public static bool isEnable;
        public static Camera camera;

        public static void Enable()
        {
            if (camera == null)
                camera = Camera.main;
            if (camera != null)
                camera.enabled = false;
        }

        public static void Disable()
        {
            if (camera == null)
                camera = Camera.main;
            if (camera != null)
                camera.enabled = true;
        }
    }
}
