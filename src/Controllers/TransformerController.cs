/*
 * Extends the soldier with a melee mode. Within weapon range it halts the agent, then shoots if
 * farther than meleeRange or switches the animator to melee if closer, and Kick applies the melee
 * damage. Out of range the agent resumes, and the destroy and return handling matches the base.
 * Its Hit skips the base's physics hand-over, knock-back and wanted-level gain, so a hit only
 * plays the Hit trigger and FixedUpdate keeps running.
 */
using Managers;
using UnityEngine;
using UnityEngine.AI;

namespace Controllers
{
    public class TransformerController : SoldierController
    {
        [SerializeField]
        private float meleeRange = 4f;

        protected override void Start()
        {
            base.Start();
            // Replaces the serialized reward with a random value from entry 7 of the shop's reward
            // table; integer Random.Range excludes max.
            reward = Random.Range(ShopManager.rewardsData[7].min, ShopManager.rewardsData[7].max);
        }

        protected override void FixedUpdate()
        {
            if (IsDead || playerController.IsDead || isAnimating)
                return;

            if (isFollow)
            {
                nav.SetDestination(playerTransform.position);
                if (nav.remainingDistance <= nav.stoppingDistance)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.ProjectOnPlane(playerTransform.position - transform.position, Vector3.up)), Time.fixedDeltaTime * 5f);
                }

                var distanceToPlayerSquared = Vector3.SqrMagnitude(transform.position - playerTransform.position);
                // The squared range is reduced by 5, so a range of 20 halts the agent below a
                // squared distance of 395.
                if (distanceToPlayerSquared < weapon.Range * weapon.Range - 5f)
                {
                    nav.Stop();
                    // The squared distance is compared with meleeRange as it stands: with the
                    // default 4, melee begins within 2 units.
                    if (distanceToPlayerSquared > meleeRange)
                    {
                        // shoot
                        if (weapon.CanShoot)
                        {
                            var ray = new Ray(transform.position + Vector3.up * 1f, transform.forward);
                            Debug.DrawLine(ray.origin, ray.GetPoint(weapon.Range), Color.green, .5f);
                            if (Physics.Raycast(ray, out var hit, weapon.Range, ~LayerMask.GetMask("Triggers", "TrafficTriggers", "PlayerCarTrigger", "Ignore Raycast")))
                            {
                                // Only a body tagged Player is fired at, and it must carry an
                                // IHitable for the call below.
                                if (hit.collider.attachedRigidbody != null && hit.collider.attachedRigidbody.CompareTag("Player"))
                                {
                                    weapon.Fire(hit.point, true, hit.normal);
                                    hit.collider.attachedRigidbody.GetComponent<IHitable>().Hit(weapon.Damage, Vector3.zero, false);
                                }
                            }
                        }
                        animator.SetBool("Attacking", true);
                        animator.SetBool("AttackingMelee", false);
                    }
                    else
                    {
                        animator.SetBool("Attacking", false);
                        animator.SetBool("AttackingMelee", true);
                    }
                    
                }
                else
                {
                    nav.Resume();
                    animator.SetBool("Attacking", false);
                    animator.SetBool("AttackingMelee", false);
                    // destroy?
                    if (distanceToPlayerSquared > destroyRange * destroyRange)
                    {
                        Destroy(gameObject);
                        InvokeDestroyedEvent();
                        gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                animator.SetBool("Attacking", false);
                if (!nav.pathPending && nav.remainingDistance <= nav.stoppingDistance)
                {
                    IsOutside = false;
                    gameObject.SetActive(false);
                }
            }
        }

        public void Kick()
        {
            var distanceToPlayerSquared = Vector3.SqrMagnitude(transform.position - playerTransform.position);
            // Uses the same squared test as FixedUpdate, so the default 4 reaches 2 units; the 25
            // damage is fixed.
            if (distanceToPlayerSquared <= meleeRange)
            {

                playerController.Hit(25, transform.position, false);
            }
        }

        public override void Hit(int damage, Vector3 impulse, bool isPlayerDamager)
        {
            if (IsDead)
                return;

            health -= damage;

            if (IsDead)
            {
                // Kills count and pay money but do not raise the wanted level.
                StartCoroutine(DeathCoroutine());

                if (isPlayerDamager)
                {
                    GameManager.Instance.OnSoldierKill();
                    GameManager.Instance.AddMoney(reward);
                }

            }
            else
            {
                animator.SetTrigger("Hit");

            }
        }
        
    }
}
