/*
 * Keeps the camera a fixed `height` back from the followed body on the z axis and eases toward
 * that spot every LateUpdate. MoveInstant snaps straight there, and DoMoveToCenter parks the
 * camera at the origin and stops the following. Awake publishes the instance through a static
 * field and sets `camera` to Camera.main, which SetSize then resizes.
 */
using UnityEngine;

namespace Io.Player
{
    public class PlayerCameraController : MonoBehaviour
    {
        public static PlayerCameraController playerCameraController;

        public Transform player;
        public Camera camera;
        [SerializeField]
        private float smoth = 5;
        public float height = 300;

        private void Awake()
        {
            playerCameraController = this;
            camera = Camera.main;
        }
        private void LateUpdate()
        {
            if (player != null)
            {
                // The Lerp factor is `Time.smoothDeltaTime * smoth`, and Vector3.Lerp clamps it to
                // 1. At 0.02 s per frame with `smoth` 5, the camera closes 10% of the remaining
                // gap each frame.
                transform.position = Vector3.Lerp(transform.position, player.transform.position - new Vector3(0, 0, height), Time.smoothDeltaTime * smoth);
            }
        }

        public void MoveInstant()
        {
            transform.position = player.transform.position - new Vector3(0, 0, height);
        }


        public void OnDrawGizmos()
        {
            Gizmos.DrawSphere(GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, 0, 0)), 1);
            Gizmos.DrawSphere(GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, 0, 0)), 1);
            Gizmos.DrawSphere(GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, 1, 0)), 1);
            Gizmos.DrawSphere(GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, 1, 0)), 1);
        }



        public void DoMoveToCenter()
        {
            transform.position = Vector3.zero - new Vector3(0, 0, height);
            // Disabling the component stops LateUpdate, so the camera stays centred even while
            // `player` is set.
            this.enabled = false;
        }

        public void SetSize(float size)
        {
            camera.orthographicSize = size;
        }
    }
}
