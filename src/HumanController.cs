/*
 * Runs a pedestrian that walks between waypoints supplied by TrafficManager. It picks a new
 * waypoint when the current path is unusable or reached, and it runs at a fixed faster speed while
 * a fear timer counts down. Any hit that passes the mission-target check kills it at once. The
 * kill plays a death animation chosen from the hit velocity, applies that velocity and pays out
 * when the player caused it. A coroutine then waits for the body to settle, swaps colliders for a
 * ragdoll and destroys the object after 30 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(NavMeshAgent))]
public class HumanController : Bot, IHitable
{
	/// <summary>
	/// Seconds of fear left; set to 20 by Scare or DeathHappened and counted down in Update.
	/// </summary>
	private float fearTimer;
	/// <summary>
	/// Base walking speed rolled once in Start, restored when fear ends.
	/// </summary>
	private float speed;
	private Animator animator;
	private NavMeshAgent nav;
	private Rigidbody rigid;
	/// <summary>
	/// The last collider DeathCoroutine found enabled and turned off; LoadRagdoll leaves it
	/// disabled.
	/// </summary>
	private Collider navCollider;
	[SerializeField] private float moveSpeedMin = 2;
	[SerializeField] private float moveSpeedMax = 4;
	[SerializeField] private int reward = 10;

	private void Awake()
	{
		this.animator = GetComponentInChildren<Animator>();
		this.nav = GetComponent<NavMeshAgent>();
		this.rigid = GetComponent<Rigidbody>();

		// The map icon is shown only for mission targets.
		if (this.mapIconTarget != null)
		{
			this.mapIconTarget.SetActive(this.isMissionTarget);
		}
	}

	private void Start()
	{
		// Health comes from ShopManager data, replacing any inspector value.
		healthMax = ShopManager.enemiesData[1].health;
		health = healthMax;

		if (this.IsDead)
		{
			return;
		}

		this.nav.enabled = true;
		this.nav.SetDestination(this.NewDestination());
		this.speed = Random.Range(this.moveSpeedMin, this.moveSpeedMax);
		this.nav.speed = this.speed;
		this.animator.SetFloat("Speed", 0);
		// The inspector reward is replaced here; with the integer overload the max is exclusive.
		reward = Random.Range(ShopManager.rewardsData[2].min, ShopManager.rewardsData[2].max);
	}

	private void Update()
	{
		if (this.IsDead)
		{
			return;
		}

		this.animator.SetFloat("Speed", this.nav.desiredVelocity.magnitude);

		// The pathPending check avoids replacing a route still being computed; invalid or partial
		// routes get a fresh waypoint.
		if (!this.nav.pathPending && (this.nav.pathStatus == NavMeshPathStatus.PathInvalid || this.nav.pathStatus == NavMeshPathStatus.PathPartial))
		{
			this.nav.SetDestination(NewDestination());
		}
		else if (this.nav.hasPath && this.nav.remainingDistance <= this.nav.stoppingDistance)
		{
			this.nav.SetDestination(NewDestination());
		}

		if (this.fearTimer > 0)
		{
			this.fearTimer -= Time.deltaTime;
			// While scared the speed is fixed at 5, whatever was rolled.
			this.nav.speed = 5;
		}
		else
		{
			this.nav.speed = this.speed;
		}
	}

	private IEnumerator DeathCoroutine()
	{
		this.nav.enabled = false;
		this.InvokeDestroyedEvent();

		// Polls once a second for up to 5 seconds until squared speed drops below 0.05, about 0.22
		// units per second.
		float maxDelayTime = Time.time + 5;
		while(this.rigid.velocity.sqrMagnitude > 0.05f && maxDelayTime > Time.time)
			yield return new WaitForSeconds(1);

		this.rigid.isKinematic = true;

		Collider[] colliders = GetComponentsInChildren<Collider>();

		// Disables each enabled collider; navCollider ends up as the last one in
		// GetComponentsInChildren order.
		foreach (var col in colliders)
		{
			if (col.enabled)
			{
				col.enabled = false;
				this.navCollider = col;
			}
		}

		this.LoadRagdoll();
		Destroy(this.gameObject, 30);
	}

	public void LoadRagdoll()
	{
		Collider[] colliders = GetComponentsInChildren<Collider>();
		// With the animator off, the bones are moved by the ragdoll rigidbodies instead of the
		// animation.
		this.GetComponentInChildren<Animator>().enabled = false;

		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i] != this.navCollider)
			{
				colliders[i].enabled = true;
				// Each collider other than navCollider has its Rigidbody made dynamic with
				// gravity, so the body drops as a ragdoll.
				colliders[i].GetComponent<Rigidbody>().isKinematic = false;
				colliders[i].GetComponent<Rigidbody>().useGravity = true;
			}
		}
	}

	private Vector3 NewDestination(bool oppositeWay = false)
	{
		// Looks for a waypoint ahead, or behind when oppositeWay is set, then tries the reverse
		// direction; oppositeWay true asks -forward first, then +forward.
		Transform target = Managers.TrafficManager.Instance.GetNextHumanWaypoint(this.transform.position, this.transform.forward * (oppositeWay ? -1 : 1));

		if (target == null)
		{
			target = Managers.TrafficManager.Instance.GetNextHumanWaypoint(this.transform.position, -this.transform.forward * (oppositeWay ? -1 : 1));
		}

		if (target == null)
		{
			Debug.Log("Null wp", this.gameObject);
			Debug.Break();
			// Break only pauses the editor, so the human stays where it is.
			return this.transform.position;
		}

		return target.position;
	}

	private void DeathHappened(Vector3 pos)
	{
		this.nav.SetDestination(this.NewDestination(true));
		this.fearTimer = 20;
		Managers.AudioManager.PlaySound("ScreamMale" + Random.Range(1, 4), this.gameObject, volume: 1, maxDistance: 50, minDistanse: 5);
	}

	/// <summary>
	/// Sends the pedestrian away along the reversed direction and keeps it at fear speed for 20
	/// seconds.
	/// </summary>
	public void Scare()
	{
		this.nav.SetDestination(this.NewDestination(true));
		this.fearTimer = 20;
		Managers.AudioManager.PlaySound("ScreamMale" + Random.Range(1, 4), this.gameObject, volume: 1, maxDistance: 50, minDistanse: 5);
	}

	public void Hit(int damage, Vector3 velocity, bool isPlayerDamager)
	{
		if (this.IsDead)
		{
			return;
		}

		// Mission targets can only be killed by the player.
		if (this.isMissionTarget && !isPlayerDamager)
		{
			return;
		}

		Managers.AudioManager.PlaySound("ScreamMale" + Random.Range(1, 4), this.gameObject, volume: 1, maxDistance: 50, minDistanse: 5);

		// Above speed 2 the body is turned to face against the horizontal part of the velocity and
		// falls hard backward; otherwise a velocity along its forward gives a forward fall.
		if (velocity.magnitude > 2)
		{
			this.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(-velocity, Vector3.up), Vector3.up);
			this.animator.SetTrigger("DeathBackwardHard");
		}
		else if (Vector3.Dot(velocity, this.transform.forward) > 0)
		{
			this.animator.SetTrigger("DeathForward");
		}
		else
		{
			this.animator.SetTrigger("DeathBackward");
		}

		this.rigid.isKinematic = false;
		this.rigid.velocity = velocity;
		// Health is forced to zero, so every hit reaching this point is fatal whatever the damage
		// value.
		this.health = 0;

		if (this.IsDead)
		{
			if (isPlayerDamager)
			{
				if (this.isMissionTarget)
				{
					Managers.MissionManager.Instance.OnMissionTargetKill();
				}
				else
				{
					// Killing an ordinary pedestrian adds 20 wanted percent and pays the reward;
					// killing a mission target reports to MissionManager instead.
					Managers.WantedLevelManager.instance.AddWantedPercents(20);
					Managers.GameManager.Instance.AddMoney(this.reward);
				}
			}

			StartCoroutine(this.DeathCoroutine());
		}
	}

	public override Vector3 GetCenter()
	{
		// The center point is taken 1.3 units above the origin along the body's up axis.
		return transform.position + transform.up * 1.3f;
	}

	private void OnDestroy()
	{
		this.InvokeDestroyedEvent();
	}
}
