/*
 * Does the same job as VisualStatus, but compares world positions with the half extents of an
 * orthographic camera instead of projecting into the viewport. Camera data is cached in static
 * fields by the first instance to run Start or PushNow. Every instance then divides its offset
 * from the camera by those extents each fixed step, and notifies its agent on a change.
 */
using UnityEngine;

namespace Io.Helpers
{
    public class VisualStatusV2 : MonoBehaviour
    {
        [SerializeField]
        bool isVisible = true;

        public bool IsVisible => isVisible;
        public bool calculate = true;

        #region Init
        IVisualStatusAgent agent;

        static Camera mainCamera;
        static Transform mainCameraTrans;
        /// <summary>
        /// Computed once from the first camera found and never recomputed. Example:
        /// orthographicSize 5 and aspect 16/9 give a full height of 10 and a width of about 17.78,
        /// so the half extents are about (8.89, 5).
        /// </summary>
        static Vector2 halfCameraSize;

        void Start()
        {
            if (mainCamera == null || mainCameraTrans == null)
            {
                mainCamera = Camera.main;
                mainCameraTrans = mainCamera.transform;
                halfCameraSize.y = mainCamera.orthographicSize * 2;
                halfCameraSize.x = halfCameraSize.y * mainCamera.aspect;
                halfCameraSize /= 2f;
            }
        }
        #endregion
        static float lastCalcTime;

        void FixedUpdate()
        {
            if (InternetStatusManager.IsSpeedUp)
                return;
            if (!calculate || agent == null || mainCameraTrans == null)
                return;
            // A ratio of 1 means the object is exactly on the screen edge, and FixedUpdate hides
            // it beyond that.
            var xRelToCamera = Mathf.Abs(transform.position.x - mainCameraTrans.position.x) / halfCameraSize.x;
            var yRelToCamera = Mathf.Abs(transform.position.y - mainCameraTrans.position.y) / halfCameraSize.y;
            if (xRelToCamera > 1 || yRelToCamera > 1)
            {
                if (isVisible)
                {
                    isVisible = false;
                    agent.OnVisualStatusChange(isVisible);
                }
            }
            else if (!isVisible)
            {
                isVisible = true;
                agent.OnVisualStatusChange(isVisible);
            }
        }

        public void PushNow(IVisualStatusAgent newAgent)
        {
            agent = newAgent;

            if (mainCamera == null || mainCameraTrans == null)
            {
                mainCamera = Camera.main;
                mainCameraTrans = mainCamera.transform;
                halfCameraSize.y = mainCamera.orthographicSize * 2;
                halfCameraSize.x = halfCameraSize.y * mainCamera.aspect;
                halfCameraSize /= 2f;
            }

            var xRelToCamera = Mathf.Abs(transform.position.x - mainCameraTrans.position.x) / halfCameraSize.x;
            var yRelToCamera = Mathf.Abs(transform.position.y - mainCameraTrans.position.y) / halfCameraSize.y;
            // PushNow accepts up to 1.25 half extents. An object at 1.1 is reported visible here,
            // and the next FixedUpdate then reports it hidden.
            if (xRelToCamera > 1.25f || yRelToCamera > 1.25f)
            {
                isVisible = false;
                agent.OnVisualStatusChange(isVisible);
            }
            else
            {
                isVisible = true;
                agent.OnVisualStatusChange(isVisible);
            }
        }

        /// <summary>
        /// Sets the object to visible and stops tracking, without notifying the agent.
        /// </summary>
        public void SetVisible()
        {
            calculate = false;
            isVisible = true;
        }
    }
}
