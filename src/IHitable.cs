using UnityEngine;

/// <summary>
/// Anything that takes damage and a push from hits, blasts and rams.
/// </summary>
public interface IHitable
{
    void Hit(int damage, Vector3 impulse, bool isPlayerDamager = true);
}
