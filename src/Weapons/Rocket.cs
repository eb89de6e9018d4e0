/*
 * Rocket that stays kinematic while it is held, then flies under physics after Launch. It explodes
 * on its first trigger contact or removes itself after a set time.
 */
using UnityEngine;

namespace Weapons
{
    public class Rocket : MonoBehaviour
    {
        [SerializeField] private float speed = 10;
        [SerializeField] private float damage = 100;
        [SerializeField] private float impulse = 15;

        [SerializeField] private GameObject afterburnerEffect;
        [SerializeField] private GameObject explodePrefab;
        [SerializeField] private float damageRadius;
        [SerializeField] private LayerMask ignoreLayerMask;

        private Rigidbody rigid;
        private bool launched;
        private float destroyTime;

        private void Start()
        {
            rigid = GetComponent<Rigidbody>();
            rigid.isKinematic = true;
        }

        public void Launch()
        {
            afterburnerEffect.SetActive(true);
            rigid.isKinematic = false;
            launched = true;
            // The lifetime is 150 / speed seconds, which covers about 150 units. At speed 10 that
            // is 15 s.
            destroyTime = 150 / speed + Time.time;
        }

        private void FixedUpdate()
        {
            if (!launched) return;

            // Each physics step closes the fixedDeltaTime fraction of the gap to full speed. At
            // 0.02 s per step, that is 2% of the gap.
            rigid.velocity = Vector3.Lerp(rigid.velocity, transform.forward * speed, Time.fixedDeltaTime);
            if (destroyTime < Time.time)
            {
                Destroy(gameObject);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Triggers before launch are ignored, so a held rocket does not blow up against nearby
            // colliders.
            if (!launched) return;
            Destroy(gameObject);
            // ~ignoreLayerMask hits every layer except the ignored ones.
            Explosion.Explode(explodePrefab, transform.position, damageRadius, damage, impulse, ~ignoreLayerMask);
        }
    }
}
