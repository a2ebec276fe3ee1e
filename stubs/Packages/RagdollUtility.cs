// Plain stand-in for the FinalIK ragdoll utility: turns the child rigidbodies loose or kinematic again (written for this project).
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class RagdollUtility : MonoBehaviour
    {
        public void EnableRagdoll() => SetKinematic(false);
        public void DisableRagdoll() => SetKinematic(true);

        private void SetKinematic(bool kinematic)
        {
            foreach (var body in GetComponentsInChildren<Rigidbody>())
            {
                body.isKinematic = kinematic;
                body.velocity = Vector3.zero;
            }
        }
    }
}
