using System.Collections;
using UnityEngine;

namespace Weapons
{
    public class DragonFire : Bazooka
    {
        public override bool Fire(Vector3 hitPoint, bool hit, Vector3 hitNormal)
        {
            if (!base.Fire(hitPoint, hit, hitNormal))
            {
                return false;
            }
            // Spawns an extra rocket after 1 / rateOfFire seconds, besides the one the base
            // schedules at 0.5 s.
            StartCoroutine(Delay(1 / rateOfFire));
            return true;
        }

        private IEnumerator Delay(float delay)
        {
            yield return new WaitForSeconds(delay);
            SpawnRocket();
        }
    }
}
