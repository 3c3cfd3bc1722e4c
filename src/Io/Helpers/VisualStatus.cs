/*
 * Tracks whether the object lies within the main camera's view plus a margin of a quarter screen
 * on each side, and tells the agent given to PushNow when that changes. PushNow sets the agent and
 * reports the state at once. FixedUpdate then reports only changes, and SetVisible stops the
 * tracking.
 */
using UnityEngine;

namespace Io.Helpers
{
    public class VisualStatus : MonoBehaviour
    {
        [SerializeField]
        bool isVisible = true;

        public bool IsVisible => isVisible;
        public bool calculate = true;

        IVisualStatusAgent agent;

        /// <summary>
        /// Static, so every instance shares one camera. When Camera.main is null,
        /// OldImageEffect.camera is used instead.
        /// </summary>
        static Camera mainCamera;
        static Transform mainCameraTrans;
        Vector2 cameraHalfSize;

        void Start()
        {
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
                if (mainCamera == null)
                    mainCamera = ImageEffects.OldImageEffect.camera;
            }
        }

        /// <summary>
        /// Skipped while InternetStatusManager.IsSpeedUp is set. The agent is notified only when
        /// the state changes.
        /// </summary>
        void FixedUpdate()
        {
            if (InternetStatusManager.IsSpeedUp)
                return;
            if (!calculate || agent == null || mainCamera == null)
                return;
            var screenPoint = mainCamera.WorldToViewportPoint(transform.position);
            // Viewport coordinates run from 0 to 1 across the screen, so a position between -0.25
            // and 1.25 counts as visible. For example, x = 1.2 is still visible.
            if (screenPoint.x < -0.25f || screenPoint.x > 1.25f || screenPoint.y < -0.25f || screenPoint.y > 1.25f)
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

        /// <summary>
        /// Unlike FixedUpdate, this always notifies the agent, even when the state is unchanged. If
        /// no camera can be found, it reports visible.
        /// </summary>
        public void PushNow(IVisualStatusAgent newAgent)
        {
            agent = newAgent;

            if (mainCamera == null)
            {
                mainCamera = Camera.main;
                if (mainCamera == null)
                    mainCamera = ImageEffects.OldImageEffect.camera;
                if (mainCamera == null)
                {
                    isVisible = true;
                    agent.OnVisualStatusChange(isVisible);
                    return;
                }
            }

            var screenPoint = mainCamera.WorldToViewportPoint(transform.position);
            if (screenPoint.x < -0.25f || screenPoint.x > 1.25f || screenPoint.y < -0.25f || screenPoint.y > 1.25f)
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
        /// Sets the object to visible without notifying the agent, and turns off tracking by
        /// FixedUpdate.
        /// </summary>
        public void SetVisible()
        {
            calculate = false;
            isVisible = true;
        }
    }
}
