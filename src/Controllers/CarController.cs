using Managers;
using UnityEngine;

namespace Controllers
{
    /// <summary>
    /// A car driven through RCCCarControllerV2: it follows road waypoints by itself, stands
    /// braked when parked, and can be hit and wrecked.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(RCCCarControllerV2))]
    public class CarController : Bot, IHitable
    {
        public bool isAiControling = true;
        public bool isPlayerControlling;

        [SerializeField] protected int reward = 100;
        [SerializeField] protected int damageOnCollision = 50;
        [SerializeField] protected float maxSteerAngle = 30f;
        [SerializeField] protected float maxSpeed = 15f;
        [SerializeField] protected float inMaxTurnSpeed = 7f;
        [SerializeField] protected float maxBrakeZoneSpeed = 5f;
        [SerializeField] protected float maxInDangerSpeed = 3f;
        [SerializeField] protected Waypoint currentWaypoint;

        protected Rigidbody rigid;
        protected RCCCarControllerV2 rcc;
        protected bool ignoreBreakZone;
        // A count, not a flag: brake zones can overlap.
        protected int isBrakeZone;
        protected bool isDangerZone;
        protected bool isStopZone;

        protected virtual void Start()
        {
            rigid = GetComponent<Rigidbody>();
            rcc = GetComponent<RCCCarControllerV2>();
            health = healthMax;
        }

        protected virtual void FixedUpdate()
        {
            if (IsDead || isPlayerControlling)
            {
                return;
            }

            // A parked car, or one with no road left to follow, holds its brake.
            if (!isAiControling || currentWaypoint == null)
            {
                Accelerate(0f);
                Brake(rcc.brake);
                return;
            }

            var dir = currentWaypoint.transform.position - transform.position;
            var steerAngle = Mathf.Min(Vector3.Angle(transform.forward, dir), maxSteerAngle);
            if (Vector3.Dot(transform.right, dir) < 0f)
            {
                steerAngle *= -1f;
            }

            Steer(steerAngle);

            var targetSpeed = Mathf.Abs(steerAngle) > 15f ? inMaxTurnSpeed : maxSpeed;
            if (!ignoreBreakZone)
            {
                if (isBrakeZone > 0)
                    targetSpeed = Mathf.Min(targetSpeed, maxBrakeZoneSpeed);
                if (isDangerZone)
                    targetSpeed = Mathf.Min(targetSpeed, maxInDangerSpeed);
                if (isStopZone)
                    targetSpeed = 0f;
            }

            // The 20% band above the target keeps the brake from toggling every step.
            var speed = rigid.velocity.magnitude;
            if (speed < targetSpeed)
            {
                Accelerate(rcc.engineTorque);
                Brake(0f);
            }
            else
            {
                Accelerate(0f);
                Brake(speed > targetSpeed * 1.2f ? rcc.brake : 0f, isStopZone);
            }
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (!isAiControling)
            {
                return;
            }

            Waypoint wp = other.GetComponent<Waypoint>();
            if (wp != null && currentWaypoint == wp)
            {
                currentWaypoint = wp.GetRandomNeighbor();
            }

            if (other.CompareTag("BrakeZone"))
            {
                isBrakeZone += 1;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Entries are only counted under AI control, so the count must not go below zero.
            if (other.CompareTag("BrakeZone") && isBrakeZone > 0)
            {
                isBrakeZone -= 1;
            }
        }

        public void Steer(float angle)
        {
            rcc.steerInput = angle;
        }

        public void Accelerate(float torque)
        {
            rcc.motorInput = torque;
        }

        /// <summary>
        /// In a stop zone the full brake is held whatever torque is asked.
        /// </summary>
        public void Brake(float torque, bool isStopZone = false)
        {
            rcc.brakeInput = isStopZone ? rcc.brake : torque;
        }

        /// <summary>
        /// A scared car stops heeding brake, danger and stop zones.
        /// </summary>
        public void Scare()
        {
            ignoreBreakZone = true;
        }

        public void Hit(int damage, Vector3 impulse, bool isPlayerDamager = true)
        {
            AudioManager.PlaySound("KickCar", transform.position, 1f);

            // A wreck can still be pushed.
            if (!rigid.isKinematic)
            {
                rigid.velocity += impulse;
            }

            if (IsDead)
            {
                return;
            }

            health -= damage;

            if (IsDead)
            {
                // FixedUpdate no longer drives a wreck, so its last inputs are cleared here.
                Accelerate(0f);
                Brake(rcc.brake);
                InvokeDestroyedEvent();

                if (isPlayerDamager)
                {
                    GameManager.Instance.AddMoney(reward);
                }
            }
        }
    }
}
