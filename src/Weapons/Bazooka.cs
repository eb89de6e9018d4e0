/*
 * Rocket launcher that holds at most one rocket, parented to the spawn point, until it fires. Fire
 * lets the base Weapon decide whether a shot is allowed, uses one ammo, aims the held rocket at
 * the hit point and launches it free of the weapon. A 0.5 s coroutine then spawns the next rocket.
 * Reload also spawns one at once when ammo remains.
 */
using System.Collections;
using UnityEngine;

namespace Weapons
{
    public class Bazooka : Weapon
    {
        [SerializeField] private GameObject rocketPrefab;
        [SerializeField] private Transform rocketSpawnpoint;

        private Rocket rocket;

        public override bool Fire(Vector3 hitPoint, bool hit, Vector3 hitNormal)
        {
            if (!base.Fire(hitPoint, hit, hitNormal))
            {
                return false;
            }

            loadedAmmo--;

            // Detaching first keeps the flying rocket from following the weapon. Clearing the
            // field afterward lets SpawnRocket create the next one.
            rocket.transform.SetParent(null);
            rocket.transform.rotation = Quaternion.LookRotation(hitPoint - rocketSpawnpoint.position);
            rocket.Launch();
            rocket = null;

            StartCoroutine(ReloadCaroutine());
            Managers.AudioManager.PlaySound(fireClipName);
            return true;
        }

        protected virtual void SpawnRocket()
        {
            // One rocket is held at a time, and only while there is ammo to fire it.
            if (rocket != null || loadedAmmo < 1)
            {
                return;
            }
            GameObject rocketgo = Instantiate(rocketPrefab, rocketSpawnpoint.position, rocketSpawnpoint.rotation);
            // Zeroing the local pose after parenting puts the rocket exactly on the spawn point,
            // and it then moves with the weapon.
            rocketgo.transform.parent = rocketSpawnpoint;
            rocketgo.transform.localPosition = Vector3.zero;
            rocketgo.transform.localRotation = Quaternion.identity;
            rocket = rocketgo.GetComponent<Rocket>();
        }

        public override void Reload(bool add = false)
        {
            base.Reload(add);

            if (loadedAmmo > 0)
            {
                SpawnRocket();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        private void Awake()
        {
            // The first rocket appears 0.5 s after the weapon is created, unless Start's Reload has
            // already shown one.
            StartCoroutine(ReloadCaroutine());
        }

        private IEnumerator ReloadCaroutine()
        {
            yield return new WaitForSeconds(0.5f);
            SpawnRocket();
        }
    }
}
