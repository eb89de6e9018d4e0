using System;
using UnityEngine;

/// <summary>
/// Base of the world's living things: health, the destroyed event and the animation lock.
/// </summary>
public class Bot : MonoBehaviour, ITargetable
{
    [SerializeField] protected int healthMax = 100;
    [SerializeField] protected GameObject mapIconTarget;
    // Set on the mission-target prefab, so each copy carries it.
    [SerializeField] protected bool isMissionTarget;

    protected int health;
    protected bool isAnimating;

    public bool IsDead
    {
        get { return health <= 0; }
    }

    private event Action<ITargetable> DestroyedEvent;

    public void AddListenerDestroyed(Action<ITargetable> listener)
    {
        DestroyedEvent += listener;
    }

    public void RemoveListenerDestroyed(Action<ITargetable> listener)
    {
        DestroyedEvent -= listener;
    }

    protected void InvokeDestroyedEvent()
    {
        if (DestroyedEvent != null)
        {
            DestroyedEvent(this);
        }
    }

    public bool CanTarget()
    {
        return !IsDead;
    }

    /// <summary>
    /// The middle of the body, where the crosshair and aimed shots go: the centre of its collider.
    /// </summary>
    public virtual Vector3 GetCenter()
    {
        return GetComponent<Collider>().bounds.center;
    }

    public virtual void OnAnimationEnd()
    {
        isAnimating = false;
    }
}
