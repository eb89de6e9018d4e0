/*
 * Drives a foot enemy on a NavMeshAgent. While isFollow is set, each fixed step paths to the
 * player and turns it to face them once stopped. In weapon range it casts a ray straight ahead and
 * fires at any rigidbody that ray meets, and past destroyRange it destroys itself. Return clears
 * isFollow and sends the agent to a point, where the object deactivates until Follow revives it. A
 * non-fatal hit hands the body to physics and sets isAnimating, which pauses FixedUpdate until
 * OnAnimationEnd restores the agent. A fatal hit runs DeathCoroutine, which turns the body into a
 * ragdoll and destroys it later.
 */
using System.Collections;
using Managers;
using UnityEngine;
using UnityEngine.AI;

namespace Controllers
{
    public class SoldierController : Bot, IHitable
    {
        /// <summary>
        /// Compared as a square with the squared player distance: at the default 200 the soldier is
        /// removed once farther than 200 units, a squared distance of 40000.
        /// </summary>
        [SerializeField]
        protected float destroyRange = 200f;

        [SerializeField]
        protected Weapons.Weapon weapon;

        [SerializeField]
        protected int reward = 100;

        [SerializeField]
        private int wantedLevelForKill = 20;

        public bool IsOutside { get; protected set; }

        protected float nextFireTime = 0.0f;
        protected Transform playerTransform;
        protected PlayerController playerController;
        protected NavMeshAgent nav;
        protected Animator animator;
        protected Rigidbody rigid;
        protected bool isFollow;
        /// <summary>
        /// The last collider that DeathCoroutine switched off; LoadRagdoll leaves this one disabled
        /// and revives the rest.
        /// </summary>
        private Collider navCollider;
        protected virtual void Start()
        {
            nav = GetComponent<NavMeshAgent>();
            animator = GetComponentInChildren<Animator>();
            rigid = GetComponent<Rigidbody>();
            playerTransform = PlayerController.instance.transform;
            playerController = PlayerController.instance;
            isFollow = true;
            // Stops 10 units inside weapon range: with a range of 30 the agent halts at 20, well
            // within the 30-unit shooting check.
            nav.stoppingDistance = weapon.Range - 10f;
            health = healthMax;
        }

        public void Follow()
        {
            // Follow can run on an object whose Start has not run yet, so the agent is fetched
            // here as well.
            if (nav == null)
            {
                nav = GetComponent<NavMeshAgent>();

            }

            nav.stoppingDistance = weapon.Range - 10f;
            isFollow = true;
            IsOutside = true;
            // Activating the object lets FixedUpdate resume; on a first activation Unity then also
            // calls Start.
            gameObject.SetActive(true);
        }

        public void Return(Vector3 destination)
        {
            // A short stopping distance makes the arrival test in FixedUpdate's return branch pass
            // only near the destination.
            nav.stoppingDistance = 5f;
            nav.SetDestination(destination);
            isFollow = false;
        }

        protected virtual void FixedUpdate()
        {
            // Nothing moves or fires while this soldier is dead, while the player is dead, or
            // during a hit reaction.
            if (IsDead || playerController.IsDead || isAnimating)
                return;

            if (isFollow)
            {
                nav.SetDestination(playerTransform.position);
                if (nav.remainingDistance <= nav.stoppingDistance)
                {
                    // Rotation is flattened onto the ground plane; blending by fixedDeltaTime
                    // times 5, for example 0.02 × 5 = 0.1, closes a tenth of the remaining angle
                    // each step.
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.ProjectOnPlane(playerTransform.position - transform.position, Vector3.up)), Time.fixedDeltaTime * 5f);
                }

                var distanceToPlayerSquared = Vector3.SqrMagnitude(transform.position - playerTransform.position);
                // Squared values avoid a square root: a weapon range of 30 compares against 900.
                if (distanceToPlayerSquared < weapon.Range * weapon.Range)
                {
                    // shoot
                    if (weapon.CanShoot)
                    {
                        // The ray starts one unit up and points along the soldier's own forward,
                        // so it hits whatever the soldier faces, not necessarily the player.
                        var ray = new Ray(transform.position + Vector3.up * 1f, transform.forward);
                        Debug.DrawLine(ray.origin, ray.GetPoint(weapon.Range), Color.green, .5f);
                        // The inverted mask casts against every layer except the named trigger
                        // layers.
                        if (Physics.Raycast(ray, out var hit, weapon.Range, ~LayerMask.GetMask("Triggers","TrafficTriggers","PlayerCarTrigger", "Ignore Raycast")))
                        {
                            // A collider without an attached Rigidbody, such as static scenery,
                            // blocks the ray and nothing is fired.
                            if (hit.collider.attachedRigidbody != null)
                            {
                                weapon.Fire(hit.point, true, hit.normal);
                                // A body with no hit handler, such as a crate, only stops the shot.
                                var hitable = hit.collider.attachedRigidbody.GetComponent<IHitable>();
                                if (hitable != null)
                                {
                                    hitable.Hit(weapon.Damage, Vector3.zero, false);
                                }
                            }
                        }
                    }
                    // Attacking stays true for the whole time in range, including steps where the
                    // weapon cannot shoot yet.
                    animator.SetBool("Attacking", true);
                }
                else
                {
                    animator.SetBool("Attacking", false);

                    // destroy?
                    if (distanceToPlayerSquared > destroyRange * destroyRange)
                    {
                        // Destroy only takes effect at the end of the frame, so the object is
                        // also deactivated at once: a second fixed step in the same frame must not
                        // raise the destroyed event again.
                        Destroy(gameObject);
                        InvokeDestroyedEvent();
                        gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                animator.SetBool("Attacking", false);
                // While the path is still being computed the remaining distance reads zero.
                if (!nav.pathPending && nav.remainingDistance <= nav.stoppingDistance)
                {
                    // Clearing IsOutside and deactivating parks the soldier until Follow sends it
                    // out again.
                    IsOutside = false;
                    gameObject.SetActive(false);
                }
            }
        }

        private void Update()
        {
            animator.SetFloat("Speed", nav.velocity.magnitude);
        }

        /// <summary>
        /// The impulse pushes the body once physics has taken it over; a dead body stays kinematic
        /// under its ragdoll.
        /// </summary>
        public virtual void Hit(int damage, Vector3 impulse, bool isPlayerDamager)
        {
            // Hits on a dead soldier are ignored, so the kill rewards below are granted at most
            // once.
            if (IsDead)
                return;

            health -= damage;

            // Turning the agent off and the body non-kinematic lets the impulse below move it;
            // OnAnimationEnd reverses this.
            Activate(false);
            rigid.velocity += impulse;
            isAnimating = true;

            if (IsDead)
            {
                StartCoroutine(DeathCoroutine());

                // Only a player-caused kill counts the kill, pays the reward and raises the wanted
                // level.
                if (isPlayerDamager)
                {
                    GameManager.Instance.OnSoldierKill();
                    GameManager.Instance.AddMoney(reward);
                    WantedLevelManager.instance.AddWantedPercents(wantedLevelForKill);
                }
                    
            }
            else if (impulse.sqrMagnitude > 1f)
            {
                // An impulse above magnitude 1 plays the knock-back animation and a scream chosen
                // by Random.Range(1, 4), that is 1 to 3; soldier shots pass a zero impulse and
                // play Hit instead.
                animator.SetTrigger("DeathBack");
                AudioManager.PlaySound("ScreamMale" + Random.Range(1, 4), gameObject, 0f, 1f, 5f, 50f);
            }
            else
            {
                animator.SetTrigger("Hit");
            }
        }

        protected void Activate(bool activate)
        {
            // true puts navigation in charge of a kinematic body; false hands the body to physics
            // with the agent off.
            rigid.isKinematic = activate;
            nav.enabled = activate;
        }

        public override void OnAnimationEnd()
        {
            base.OnAnimationEnd();
            Activate(true);
        }

        protected IEnumerator DeathCoroutine()
        {
            nav.enabled = false;
            animator.enabled = false;

            InvokeDestroyedEvent();
            AudioManager.PlaySound("ScreamMale" + Random.Range(1, 4), gameObject, 0f, 1f, 5f, 50f);
            rigid.isKinematic = true;
            // Every collider enabled at this moment is disabled, and the last one visited is
            // remembered as navCollider.
            foreach (var collider in GetComponentsInChildren<Collider>())
            {
                if (collider.enabled)
                {
                    collider.enabled = false;
                    navCollider = collider;
                }
            }
            LoadRagdoll();
            // The destroy is scheduled one second in with a further 30-second delay, so the body
            // lies for about 31 seconds.
            yield return new WaitForSeconds(1f);
            Destroy(this.gameObject, 30f);
            
        }
        public void LoadRagdoll()
        {
            var colliders = GetComponentsInChildren<Collider>();
            GetComponentInChildren<Animator>().enabled = false;
            for (int i = 0; i < colliders.Length; ++i)
            {
                if (colliders[i] == navCollider)
                {
                    continue;
                }

                colliders[i].enabled = true;
                // Each revived collider needs a Rigidbody on its own object, or GetComponent
                // returns null here.
                colliders[i].GetComponent<Rigidbody>().isKinematic = false;
                colliders[i].GetComponent<Rigidbody>().useGravity = true;
            }
        }
    }
}
