/*
 * Gathers collision and trigger enter events from every collider on this object and its children
 * into one set of delegates. Awake collects the colliders and attaches a ColliderBridge to each
 * object lacking one. The bridges call back here, and only the enter delegates are raised by them.
 */
using UnityEngine;

namespace ToolScripts.ColliderBridge
{
    public delegate void CollisionDelegate(Collision collision);

    public delegate void TriggerDelegate(Collider other);

    public class ColliderListener : MonoBehaviour
    {
        public CollisionDelegate onCollisionEnter;
        public CollisionDelegate onCollisionStay;
        public CollisionDelegate onCollisionExit;

        public TriggerDelegate onTriggerEnter;
        public TriggerDelegate onTriggerStay;
        public TriggerDelegate onTriggerExit;

        public Collider[] colliders;

        private void Awake()
        {
            colliders = GetComponentsInChildren<Collider>();

            foreach(var col in colliders)
            {
                // An object that already has a bridge keeps whichever listener it was initialized
                // with.
                if (!col.gameObject.GetComponent<ColliderBridge>())
                {
                    col.gameObject.AddComponent<ColliderBridge>().Initialize(this);
                }
            }
        }

        public void OnCollisionEnter(Collision collision)
        {
            onCollisionEnter?.Invoke(collision);
        }

        public void OnTriggerEnter(Collider other)
        {
            onTriggerEnter?.Invoke(other);
        }
    }
}
