/*
 * Component with an empty Start and one static field of its type.
 */
using UnityEngine;

namespace Io.SocialExtentions
{
    public class MessagingHandler : MonoBehaviour
    {
        private static MessagingHandler handler;

        public void Start()
        {
        }


    }
}
