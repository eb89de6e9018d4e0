/*
 * Tracks hit points for a breakable scene object. Hit subtracts damage, unfreezes the rigidbody
 * and pushes it, and at zero health notifies listeners, removes the object, spawns a debris prefab
 * that is destroyed after a delay, and plays a sound; a player hit also pays the reward and raises
 * the wanted level. Touching the player goes through Hit with 100 damage.
 */
using System;
using Managers;
using UnityEngine;
using Random = UnityEngine.Random;

public class DestructableObject : MonoBehaviour, IHitable {
    private int health;
    [SerializeField] private int healthMax = 50;
    [SerializeField] private float destroyAfterDestructTime = 5;
    [SerializeField] private GameObject destructionPrefab;
    [SerializeField] private string destructSound;
    private int reward;
    private Rigidbody rigid;


    public bool IsDead {
        get { return health <= 0; }
    }

    private event Action<DestructableObject> DestroyedEvent;

    private void Start() {
        rigid = GetComponent<Rigidbody>();
        health = healthMax;
        // The reward is rolled once, from the first rewardsData entry, and stays 0 when no data is
        // loaded; the integer Random.Range excludes max, so min 5 and max 10 gives 5 to 9.
        if (ShopManager.rewardsData != null) { reward = Random.Range(ShopManager.rewardsData[0].min, ShopManager.rewardsData[0].max); }
    }

    public void AddDestroyedListener(Action<DestructableObject> cb) { DestroyedEvent += cb; }

    public void Hit(int damage, Vector3 impulse, bool isPlayer) {
        // Destroy only takes effect at the end of the frame, so this guard stops a second hit in
        // the same frame from firing the event and paying the reward again.
        if (IsDead) return;
        health -= damage;
        if (rigid != null) {
            rigid.isKinematic = false;
            rigid.velocity += impulse;
        }
        if (IsDead) {
            if (DestroyedEvent != null) DestroyedEvent(this);
            Destroy(gameObject);
            Destroy(Instantiate(destructionPrefab, transform.position, transform.rotation), destroyAfterDestructTime);
            AudioManager.PlaySound(destructSound, transform.position, 1f);
            if (isPlayer) {
                GameManager.Instance.AddMoney(reward);
                WantedLevelManager.instance.AddWantedPercents(10);
            }
        }
    }

    private void OnCollisionEnter(Collision other) {
        if (other.transform.CompareTag("Player")) {
            // The impulse is the unnormalized offset toward the player, so its strength grows with
            // the distance between the two pivots.
            Hit(100, other.transform.position - transform.position, true);
        }
    }
}
