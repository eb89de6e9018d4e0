/*
 * Runs an enemy tank on top of CarController: a coroutine rebuilds a NavMesh path to the player
 * every pathRebuildTick seconds, and while move is set FixedUpdate steers through its corners and
 * holds a target speed. Within about 30 units it brakes and flips to shoot, swinging the turret
 * toward the player and firing when the turret ray meets a Player-tagged body. It flips back once
 * the player leaves. Health, reward and collision damage come from entry 7 of the shop data, and a
 * trigger contact at speed damages the other object and then the tank itself.
 */
using System.Collections;

using Managers;
using UnityEngine;
using UnityEngine.AI;
using Controllers;

public class Tank : CarController
{
    private Transform playerTransform;
    private NavMeshPath path;
    private int curPoint; //current point to go

    private float pathRebuildTick = 2f;

    private bool move; // move ai situation
    private bool shoot; //shoot situation
    /// <summary>
    /// A squared distance: 900 means 30 units.
    /// </summary>
    private float shootDistance = 900;

    [SerializeField]
    private Transform tankWeaponTransform;
    [SerializeField]
    private Weapons.Weapon tankWeapon;

    protected override void Start()
    {
        // The path object must exist before the rebuild coroutine writes into it.
        path = new NavMeshPath();
        playerTransform = PlayerController.instance.transform;
        base.Start();

        StartCoroutine(CalcPathRoutine());
        Scare();
        move = true;
        // Set after base.Start returns, so these values replace anything the base assigned.
        reward = Random.Range(ShopManager.rewardsData[7].min, ShopManager.rewardsData[7].max);
        healthMax = ShopManager.enemiesData[7].health;
        health = healthMax;
        damageOnCollision = ShopManager.enemiesData[7].damage;
    }

    private IEnumerator CalcPathRoutine()
    {
        yield return new WaitForSeconds(pathRebuildTick);

        NavMesh.CalculatePath(transform.position, playerTransform.position, NavMesh.AllAreas, path);
        // Each rebuild restarts at the first corner, which lies at the tank's own position.
        curPoint = 0;


        // The chain of rebuilds ends once the tank is dead.
        if (!IsDead)
        {
            StartCoroutine(CalcPathRoutine());
        }

    }

    private bool isReachPlayer() => (transform.position - playerTransform.position).sqrMagnitude < shootDistance;

    protected override void FixedUpdate()
    {
        if (IsDead)
        {
            return;
        }

        if (move)
        {
            if (isReachPlayer())
            {
                move = false;
                shoot = true;
                // A one-off hard brake as the tank switches to shooting.
                Brake(6000f);
            }
            else
            {
                if (path == null)
                {
                    return;
                }
                // An empty path, as before the first rebuild or when no route was found, leaves
                // the controls as they were.
                if (curPoint >= path.corners.Length)
                {
                    return;
                }
                var distance = transform.position - path.corners[curPoint];
                // A corner within 1 unit is passed, except the last, which stays the target.
                if (distance.magnitude < 1f && curPoint + 1 < path.corners.Length)
                {

                    curPoint += 1;
                }

                var dir = path.corners[curPoint] - transform.position;
                // Vector3.Angle is unsigned, so the angle is capped at maxSteerAngle and then made
                // negative when the target lies to the left.
                var steerAngle = Mathf.Min(Vector3.Angle(transform.forward, dir), maxSteerAngle);
                if (Vector3.Dot(transform.right, dir) < 0f)
                {
                    steerAngle *= -1f;
                }

                Steer(steerAngle);

                // Speeds are compared squared, so the 0.8 and 1.2 bands below are about 0.89 and
                // 1.10 of the target speed itself.
                var curTargetSpeed = maxSpeed * maxSpeed;
                var curSqrSpeed = rigid.velocity.sqrMagnitude;

                if (Mathf.Abs(steerAngle) > 15f) //если нужно сильно повернуть, замедляемся
                {
                    curTargetSpeed = inMaxTurnSpeed * inMaxTurnSpeed;
                }

                if (!ignoreBreakZone)
                {

                    // Zone limits only lower the target; a stop zone forces it to 0.
                    if (isBrakeZone > 0)
                        curTargetSpeed = Mathf.Min(curTargetSpeed, maxBrakeZoneSpeed* maxBrakeZoneSpeed);
                    if (isDangerZone)
                        curTargetSpeed = Mathf.Min(curTargetSpeed, maxInDangerSpeed * maxInDangerSpeed);
                    if (isStopZone)
                        curTargetSpeed = 0f;
                }

                if (curSqrSpeed < curTargetSpeed * 0.8f) //если скорость ниже целевое - усиливаем двигатель
                {
                    Accelerate(rcc.engineTorque);
                    Brake(0f);
                }
                else if (curSqrSpeed > curTargetSpeed * 1.2f) //если скорость выше целевого - уменьшаем мощь двигателя
                {
                    Accelerate(0f);
                    Brake(rcc.brake, isStopZone);
                }
                else
                {
                    Accelerate(0);
                    Brake(0);
                }
            }
        }
        // Checked after the driving block, so a tank that just switched to shooting fires in the
        // same step.
        if (shoot)
        {
            //check if close to player
            if (!isReachPlayer())
            {
                shoot = false;
                move = true;

            }
            else
            {
                //rotate weapon to target

                tankWeaponTransform.rotation = Quaternion.Lerp(tankWeaponTransform.rotation, Quaternion.LookRotation(Vector3.ProjectOnPlane(playerTransform.position - tankWeaponTransform.position, Vector3.up)), Time.fixedDeltaTime * 1f);

                //fire

                if (tankWeapon.CanShoot)
                {
                    // The ray follows the turret's forward, which turns by only fixedDeltaTime of
                    // the gap each step, so it meets the player once lined up; only Fire is called
                    // here, with no IHitable.Hit.
                    var ray = new Ray(tankWeaponTransform.position + Vector3.up * 1f, tankWeaponTransform.forward);
                    Debug.DrawLine(ray.origin, ray.GetPoint(tankWeapon.Range), Color.green, .5f);
                    if (Physics.Raycast(ray, out var hit, tankWeapon.Range, ~LayerMask.GetMask("Triggers", "TrafficTriggers", "PlayerCarTrigger", "Ignore Raycast")))
                    {
                        if (hit.collider.attachedRigidbody != null && hit.collider.attachedRigidbody.CompareTag("Player"))
                        {
                            tankWeapon.Fire(hit.point, true, hit.normal);
                            
                        }
                    }
                }
            }
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {

        // Waypoint and brake-zone bookkeeping applies only under AI control.
        if (isAiControling)
        {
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
        var velocity = rigid.velocity;
        // Contacts below 2 units per second cause neither damage nor self-damage.
        if (velocity.magnitude < 2)
            return;

        IHitable hitable = (
            other.attachedRigidbody == null
                ? other.GetComponent<IHitable>()
                : other.attachedRigidbody.GetComponent<IHitable>()
        );
        if (hitable != null)
        {
            if (rigid.velocity.sqrMagnitude > 4f)
            {
                // Vehicles take no damage, and only Human-tagged targets receive the tank's
                // velocity as impulse.
                hitable.Hit(
                    (hitable as MonoBehaviour).CompareTag("Vehicle") ? 0 : damageOnCollision,
                    (hitable as MonoBehaviour).CompareTag("Human") ? rigid.velocity : Vector3.zero,
                    isPlayerControlling
                );
                // The tank then passes its whole healthMax as damage to itself, with an impulse
                // five times the offset from the other object.
                Hit(healthMax, (transform.position - other.transform.position) * 5f, false);
            }
        }
    }
}
