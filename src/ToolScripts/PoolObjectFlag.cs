/*
 * Component holding a Spawner GameObject reference that is kept out of serialization.
 */
using UnityEngine;

namespace ToolScripts
{
    public class PoolObjectFlag : MonoBehaviour
    {
        [System.NonSerialized]
        public GameObject Spawner;
    }
}
