using System;
using UnityEngine;

/// <summary>
/// Anything the crosshair and the spawners can follow until it is destroyed.
/// </summary>
public interface ITargetable
{
    void AddListenerDestroyed(Action<ITargetable> listener);

    void RemoveListenerDestroyed(Action<ITargetable> listener);

    bool CanTarget();

    Vector3 GetCenter();
}
