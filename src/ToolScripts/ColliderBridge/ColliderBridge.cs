/*
 * Sits on a collider's object and forwards its collision and trigger enter events to the
 * ColliderListener set by Initialize, which must be called before the first event.
 */
using UnityEngine;

namespace ToolScripts.ColliderBridge
{
    public class ColliderBridge : MonoBehaviour
    {
        private ColliderListener _listener;
        
        public void Initialize(ColliderListener l)
        {
            _listener = l;
        }

        private void OnCollisionEnter(Collision collision)
        {
            _listener.OnCollisionEnter(collision);
        }

        private void OnTriggerEnter(Collider other)
        {
            _listener.OnTriggerEnter(other);
        }
    }
}
