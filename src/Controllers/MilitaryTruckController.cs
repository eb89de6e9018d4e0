/*
 * Drives a hostile truck toward the player on the navmesh and unloads a random number of soldiers
 * when it gets close. Soldiers are created hidden in Start and kept in a shared list. Each
 * soldier's destroyed callback removes it from that list. When the list is empty, the truck swaps
 * itself for a parked drivable truck. If the player gets far away, soldiers outside are recalled,
 * and the chase resumes once all living soldiers are aboard. A fatal hit starts a coroutine that
 * burns the truck, explodes it after a random delay and removes the wreck later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Managers;

namespace Controllers
{
    public class MilitaryTruckController : Bot, IHitable
    {
        /// <summary>
        /// One prefab is picked at random for each soldier, so the array needs at least one entry
        /// whenever the rolled soldier count is above zero.
        /// </summary>
        [SerializeField] private GameObject[] soldierPrefabs;
        [SerializeField] private GameObject explodePrefab;
        [SerializeField] private GameObject firePrefab;
        [SerializeField] private Material destroyedMaterial;
        [SerializeField] private GameObject controlableTruckPrefab;

        /// <summary>
        /// Beyond this range the truck recalls its soldiers and resumes chasing, rather than
        /// leaving them deployed.
        /// </summary>
        [SerializeField] private float destroyDistance = 120f;
        /// <summary>
        /// Also used as the agent's stopping distance, so the truck halts about where it is allowed
        /// to unload.
        /// </summary>
        [SerializeField] private float spawnSoldiersDistance = 60f;
        /// <summary>
        /// Inclusive bounds: with min 1 and max 3, Start rolls 1, 2 or 3 soldiers.
        /// </summary>
        [SerializeField] private int soldiersCountMin = 1;
        [SerializeField] private int soldiersCountMax = 1;
        /// <summary>
        /// Seconds the wreck stays after the explosion; the fire also lasts this long plus the
        /// explode delay.
        /// </summary>
        [SerializeField] private float removeAfterDestroyDelay = 20;
        [SerializeField] private float explodeAfterBurnDelayMin = 2;
        [SerializeField] private float explodeAfterBurnDelayMax = 5;
        [SerializeField] private float damageOnDestroy = 40;
        [SerializeField] private float damageRadiusOnDestroy = 10;
        [SerializeField] private float impulseOnDestroy = 15;
        [SerializeField] private int reward = 200;

        private Transform playerTransform;
        private NavMeshAgent nav;
        private Rigidbody rigid;
        /// <summary>
        /// Holds soldiers not yet destroyed: OnSoldierDestroyed removes them, and an empty list
        /// makes FixedUpdate swap in the drivable truck.
        /// </summary>
        private List<SoldierController> soldiers = new List<SoldierController>();

        // Start is called before the first frame update
        void Start()
        {
            this.playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
            this.nav = this.GetComponent<NavMeshAgent>();
            // The agent stops at the unload range, so once the truck parks the player is within
            // the range SpawnSoldiers checks for.
            this.nav.stoppingDistance = this.spawnSoldiersDistance;
            this.rigid = this.GetComponent<Rigidbody>();

            // The integer overload of Random.Range excludes its maximum, hence the +1 that makes
            // soldiersCountMax reachable.
            int soldierCount = Random.Range(this.soldiersCountMin, this.soldiersCountMax + 1);
            for (int i = 0; i < soldierCount; i++)
            {
                SoldierController soldier = Instantiate(this.soldierPrefabs[Random.Range(0, this.soldierPrefabs.Length)]).GetComponent<SoldierController>();
                // Registering the listener keeps the list in step with each soldier's destruction.
                soldier.AddListenerDestroyed(OnSoldierDestroyed);
                // The soldier stays inactive and unplaced until SpawnSoldiers moves it to the
                // navmesh.
                soldier.gameObject.SetActive(false);
                this.soldiers.Add(soldier);
            }

            this.nav.SetDestination(this.playerTransform.position);
            this.health = this.healthMax;
        }

        private void FixedUpdate()
        {
            if (this.IsDead)
            {
                return;
            }

            // An empty list also covers a roll of zero soldiers, which swaps the truck on the
            // first physics step.
            if (this.soldiers.Count < 1)
            {
                this.InvokeDestroyedEvent();

                // Destroy takes effect only at the end of the frame, so deactivating hides the
                // truck at once before the replacement appears at the same pose.
                Destroy(this.gameObject);
                this.gameObject.SetActive(false);
                GameObject truckObject = Instantiate(this.controlableTruckPrefab, transform.position, transform.rotation);
                TrafficManager.Instance.MakeCarParked(truckObject.GetComponent<CarController>());
            }
            else
            {
                // Squared distances avoid a square root; with destroyDistance 120 the threshold
                // compared is 14400.
                float distSqr = (this.transform.position - this.playerTransform.position).sqrMagnitude;
                if (distSqr > this.destroyDistance * this.destroyDistance)
                {
                	// The agent moves the truck in this state, so the rigidbody is made kinematic
                	// to keep physics from fighting it.
                	this.nav.enabled = true;
                    this.rigid.isKinematic = true;

                    if (this.IsAllInside())
                    {
                        this.nav.SetDestination(this.playerTransform.position);
                    }
                    else
                    {
                        foreach (SoldierController soldier in this.soldiers)
                        {
                            if (!soldier.IsDead && soldier.IsOutside)
                            {
                                soldier.Return(this.transform.position);
                            }
                        }
                    }
                }
                else
                {
                    // Between the unload range and the recall range, with everyone aboard, neither
                    // branch applies and the agent keeps its last destination.
                    if (distSqr <= this.spawnSoldiersDistance * this.spawnSoldiersDistance && this.IsAllInside())
                    {
                        this.SpawnSoldiers();
                    }
                    else if (!this.IsAllInside())
                    {
                    	// Once soldiers are out, the agent is switched off and physics takes over,
                    	// so hits can shove the truck.
                    	this.nav.enabled = false;
                        this.rigid.isKinematic = false;
                    }
                }
            }
        }

        /// <summary>
        /// Dead soldiers do not count as outside, and an empty list yields true.
        /// </summary>
        private bool IsAllInside()
        {
            bool isAllInside = true;

            foreach (SoldierController soldier in this.soldiers)
            {
                if (!soldier.IsDead && soldier.IsOutside)
                {
                    isAllInside = false;
                    break;
                }
            }

            return isAllInside;
        }

        private void OnSoldierDestroyed(ITargetable soldier)
        {
            // The as cast yields null for an argument that is not a SoldierController, and then
            // nothing is removed.
            this.soldiers.Remove(soldier as SoldierController);
        }

        private void SpawnSoldiers()
        {
            NavMeshHit hit;
            for (int i = 0; i < this.soldiers.Count; i++)
            {
            	// Every soldier samples from the truck's own position, so all of them appear on
            	// the same navmesh point within 10 units.
            	if (!NavMesh.SamplePosition(this.transform.position, out hit, 10f, NavMesh.AllAreas))
            	{
            		Debug.LogError("Не удалось заспавнить солдата. Не найдена точка на навмеше");
            	}
            	else
            	{
                	this.soldiers[i].transform.position = hit.position;
                	this.soldiers[i].Follow();

                }
            }
        }

        /// <summary>
        /// Unsubscribing keeps soldiers that outlive the truck from calling back into it.
        /// </summary>
        private void OnDestroy()
        {
            foreach (SoldierController soldier in this.soldiers)
            {
                soldier.RemoveListenerDestroyed(OnSoldierDestroyed);
            }
        }

        #region IHitable implement

        /// <summary>
        /// The knock sound and the velocity push apply even to a dead truck, but the push only
        /// applies when the rigidbody is not kinematic.
        /// </summary>
        public void Hit(int damage, Vector3 velocity, bool isPlayerDamager)
        {
            AudioManager.PlaySound("KickCar", this.transform.position, 1f);

            if (!this.rigid.isKinematic)
            {
                this.rigid.velocity += velocity;
            }

            // The health check keeps the death coroutine and the reward to a single run.
            if (this.IsDead)
            {
                return;
            }

            this.health -= damage;

            if (this.IsDead)
            {
                this.StartCoroutine(this.DestroyCoroutine());

                if (isPlayerDamager)
                {
                    GameManager.Instance.OnTruckKill();
                    GameManager.Instance.AddMoney(this.reward);
                }
            }
        }

        #endregion

        private IEnumerator DestroyCoroutine()
        {
            // The destroyed event fires as soon as the truck dies, before the burn and the
            // explosion.
            this.InvokeDestroyedEvent();

            // The float overload includes both bounds, so with 2 and 5 the delay can be anywhere
            // from 2 to 5 seconds.
            float explodeDelay = Random.Range(this.explodeAfterBurnDelayMin, this.explodeAfterBurnDelayMax);
            // Особенность юнити - родитель собственная партиклсистема при деактивации удаляет и ее! Чтобы сгорание оставалось, партиклсистему сгорания ставим дочерней.
            Destroy(Instantiate(this.firePrefab, this.transform.position, Quaternion.identity, this.transform), this.removeAfterDestroyDelay + explodeDelay);
            // Fire sound and fire effect both last removeAfterDestroyDelay plus explodeDelay, for
            // example 20 + 3 = 23 seconds, matching when the wreck is removed.
            AudioManager.PlaySound("Fire", this.gameObject, this.removeAfterDestroyDelay + explodeDelay, 1, maxDistance: 50, minDistanse: 5);

            yield return new WaitForSeconds(explodeDelay);

            this.GetComponent<RCCCarControllerV2>().FrontRightWheelTransform.parent.gameObject.SetActive(false);
            this.GetComponentInChildren<MeshRenderer>().sharedMaterial = this.destroyedMaterial;
            // The timer starts at the explosion, so the wreck disappears removeAfterDestroyDelay
            // seconds afterwards.
            Destroy(this.gameObject, this.removeAfterDestroyDelay);

            // The inverted mask lets the blast affect every layer except the three named trigger
            // layers.
            Explosion.Explode(
                this.explodePrefab,
                this.transform.position,
                this.damageRadiusOnDestroy,
                this.damageOnDestroy,
                this.impulseOnDestroy,
                ~LayerMask.GetMask("Triggers", "Ignore Raycast", "PlayerCarTrigger"),
				false);

			// Turning the agent off and physics on lets the wreck react to its own explosion's
			// impulse.
			this.GetComponent<Rigidbody>().isKinematic = false;
            this.nav.enabled = false;
        }
    }
}
