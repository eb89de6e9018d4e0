/*
 * Keeps the targetable rigidbodies inside this trigger in a list sorted nearest first, so
 * GetTarget returns the closest one. Entries leave on trigger exit or when the target raises its
 * destroyed event.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrosshairTrigger : MonoBehaviour
{
    private List<Transform> items = new List<Transform>();

    private void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody != null)
        {
            var targetable = other.attachedRigidbody.GetComponent<ITargetable>();
            // Targets that report they cannot be targeted are never added.
            if (targetable != null && targetable.CanTarget())
            {
                targetable.AddListenerDestroyed(OnObjectRemoved);
                // The list is re-sorted only on entry, so its order reflects positions at the
                // latest addition.
                items.Add(other.attachedRigidbody.transform);
                // The comparer sorts nearest first, so items[0] is the closest.
                items.Sort(new DistanceComparer(transform.position));
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody != null)
        {
            var targetable = other.attachedRigidbody.GetComponent<ITargetable>();
            if (targetable != null)
            {
                targetable.RemoveListenerDestroyed(OnObjectRemoved);
                items.Remove(other.attachedRigidbody.transform);
            }
        }
    }

    private void OnObjectRemoved(ITargetable t)
    {
        // Relies on each ITargetable being a MonoBehaviour on the rigidbody's object, whose
        // transform is the one added on entry.
        items.Remove((t as MonoBehaviour).transform);
    }

    /// <summary>
    /// Returns the nearest target, or null when the list is empty.
    /// </summary>
    public Transform GetTarget()
    {
        if (items.Count > 0)
        { 
            return items[0];
        }
        return null;
    }

    public void ResetTarget()
    {
        items.Clear();
    }


}
