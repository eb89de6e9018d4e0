/*
 * Drain-style weapon. Each allowed Fire uses up to shotsPerTime ammo and shows the particle
 * effect, and EndFire shows or hides the effect to match the trigger.
 */
using UnityEngine;

namespace Weapons
{
    public class Lifesteal : Weapon
    {
        public GameObject particle;

        [SerializeField] private int shotsPerTime = 5;

        public override bool Fire(Vector3 hitPoint, bool hit, Vector3 hitNormal)
        {
            if (!base.Fire(hitPoint, hit, hitNormal))
            {
                return false;
            }
            // With 3 loaded and shotsPerTime 5, it uses 3 and ammo drops to 0.
            int cachAmo = Mathf.Min(loadedAmmo, shotsPerTime);
            loadedAmmo -= cachAmo;

            // Stops every coroutine running on this component, including any started by the base
            // Weapon.
            StopAllCoroutines();
            particle.SetActive(true);
            return true;
        }

        public override void EndFire(bool trigger)
        {
            particle.SetActive(trigger);
        }
    }
}
