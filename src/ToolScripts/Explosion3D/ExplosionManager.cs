/*
 * Spawns a burst of pooled, colored particles that fly outward, fade and go back to the pool,
 * through a single instance reached by Instance.
 */
using System.Collections.Generic;

using UnityEngine;

namespace ToolScripts.Explosion3D
{
    public class ExplosionManager : MonoBehaviour
    {
        private PoolManager _particlePool;

        public GameObject explosionPrefab;
        
        public static ExplosionManager Instance { get; private set; }

        private void Awake()
        {
            // A later instance leaves the first one in place and sets up no pool of its own.
            if (Instance)
                return;

            Instance = this;

            _particlePool = new PoolManager();
            _particlePool.SetUnits(new List<GameObject>{explosionPrefab});
        }

        public void CreateExplosion(Vector3 position, float velocity, float size, Color32 color)
        {
            // Each call pulls 20 particles from pool slot 0, the only prefab registered.
            for (int i = 0; i < 20; i++)
            {
                var explosionParticle = _particlePool.GetObjectFromPool(0);

                explosionParticle.transform.localScale = Vector3.one * size * Random.Range(0.02f, 0.1f);
                explosionParticle.transform.position = position;
                explosionParticle.transform.SetParent(transform);

                var rigidBody = explosionParticle.GetComponent<Rigidbody>();
                explosionParticle.GetComponent<Renderer>().material.color = color;
                
                rigidBody.velocity = Vector3.zero;
                // VelocityChange sets speed directly, ignoring mass. Subtracting 0.6 times
                // gravity's y adds about 5.9 upward under the default gravity of −9.81, before the
                // velocity scale.
                rigidBody.AddForce(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f) - Physics.gravity.y * .6f, Random.Range(-1f, 1f)) * velocity, ForceMode.VelocityChange);
                
                var animatedColor = color;
                GameManager.Instance.UpdateForSeconds(.5f, timeElapsed =>
                {
                    // Alpha drops by 510 per unit of timeElapsed, reaching 0 when timeElapsed is
                    // 0.5.
                    animatedColor.a = (byte)(255 - timeElapsed * 2 * 255);
                    explosionParticle.GetComponent<Renderer>().material.color = animatedColor;
                });

                // The 0.7 wait is longer than the 0.5 passed to UpdateForSeconds, so the particle
                // returns to the pool after its fade.
                GameManager.Instance.WaitForSeconds(.7f, () => { _particlePool.AddObjectToPool(explosionParticle); });
            }
        }
    }
}
