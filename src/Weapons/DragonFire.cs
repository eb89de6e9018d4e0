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
            // Also asks for the next rocket after 1 / rateOfFire seconds; whichever of this and the
            // base's 0.5 s comes first shows it, as only one rocket is held.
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
