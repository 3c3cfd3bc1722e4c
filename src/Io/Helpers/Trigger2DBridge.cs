using UnityEngine;

namespace Io.Helpers
{
    //This component helps to get events from trigger collider without additional scripts on self.
    public class Trigger2DBridge : MonoBehaviour
    {
        /// <summary>
        /// Starts with an empty handler so raising the event never needs a null check.
        /// </summary>
        public event System.Action<Collider2D> OnTriggerEnter2DEvent = (a) => {};

        private void OnTriggerEnter2D(Collider2D other)
        {
            OnTriggerEnter2DEvent(other);
        }
    }
}
