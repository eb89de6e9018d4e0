/*
 * Base weapon component that tracks loaded and stored ammunition and limits firing with a cooldown
 * derived from rate of fire. On start it fills the magazine from stored ammo and, when shop data
 * exists, takes its damage from the entry at its type index. Fire checks only the cooldown and
 * loaded ammo and reports whether a shot may proceed; Fire, Missfire, Reload and EndFire are
 * virtual for subclasses.
 */
using UnityEngine;
using Managers;

namespace Weapons
{
	public class Weapon : MonoBehaviour
	{
		[SerializeField]
		protected int uid;
		[SerializeField]
		private bool isPlayersWeapon;
		[SerializeField]
		protected GameObject muzzlePrefab;
		[SerializeField]
		protected GameObject bulletHitPrefab;
		[SerializeField]
		protected GameObject tracePrefab;
		[SerializeField]
		protected Transform muzzleTransform;
		[SerializeField]
		protected int storedAmmo;

		[SerializeField] protected string fireClipName;
		[SerializeField] protected string missfireClipName;

		[SerializeField]
		protected float rateOfFire = 1f;
		[SerializeField]
		protected int damage =2;
		[SerializeField]
		protected float fireRange = 50;
		[SerializeField]
		protected int capacity = 10;
		[SerializeField]
		protected int loadedAmmo = 10;
		[SerializeField]
		protected float impulse = 0.2f;
		[SerializeField]
		protected int type;


		protected float nextFireTime;

		public int Uid
        {
			get
            {
				return uid;
            }
        }

		public float RateOfFire
		{
			get { return rateOfFire; }
		}

		public float Range
        {
			get { return fireRange; }
        }

		public int Damage
		{
			get { return damage; }
		}

		public float Impulse
        {
			get { return impulse; }
        }

		public bool CanShoot
		{
			// Strict comparison, so firing is allowed only once the current time has passed the
			// stored cooldown end.
			get { return nextFireTime < Time.time; }
		}

		public int LoadedAmmo
		{
			get { return loadedAmmo; }
		}

		public int StoredAmmo
		{
			get { return storedAmmo; }
		}

		public int Capacity
        {
			get { return capacity; }
        }

		public bool HaveStoredAmmo
		{
			get { return storedAmmo > 0; }
		}

		void Start()
		{
			OnStart();
		}

		protected virtual void OnStart()
		{
			Reload();
			if(ShopManager.enemiesData != null)
            {
				damage = ShopManager.enemiesData[type].damage;
            }

		}

		public virtual void AddAmmo(int amount)
		{
			storedAmmo += amount;
		}

		public virtual void Reload(bool add = false)
		{
			if(add)
            {
				// Tops up without losing loaded rounds: capacity 10, loaded 4, stored 3 gives
				// space 6, then loaded 7 and stored 0.
				int space = capacity - loadedAmmo;   

				loadedAmmo += Mathf.Min(storedAmmo, space);
				storedAmmo -= Mathf.Min(storedAmmo, space);                
            }
			else
            {
				// Replaces the loaded count instead of adding to it: capacity 10, stored 25 gives
				// loaded 10, stored 15.
				loadedAmmo = Mathf.Min(storedAmmo, capacity);
				storedAmmo -= loadedAmmo;
            }			
		}

		protected virtual void Missfire()
		{
			// Cooldown is one over the rate: rate 2 gives 0.5 seconds; a rate of 0 gives infinity,
			// blocking further shots.
			nextFireTime = Time.time + (1 / rateOfFire);

			AudioManager.PlaySound(missfireClipName, transform.position, 1);
		}

		public virtual bool Fire(Vector3 hitPoint, bool hit, Vector3 hitNormal)
		{
			if (!CanShoot)
				return false;

			// The cooldown starts before the ammo check, so an empty weapon also waits before it
			// can misfire again.
			nextFireTime = Time.time + (1 / rateOfFire);

			if (loadedAmmo < 1)
			{
				Missfire();
				return false;
			}		

			return true;
		}

        public virtual void EndFire(bool trigger)
        {
        }
    }
}
