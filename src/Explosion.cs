/*
 * Spawns the explosion effect, then damages and pushes each distinct IHitable found in the overlap
 * sphere. The falloff scaling both is 1 at the centre and 0 at the radius. With forEnemyOnly set,
 * colliders tagged Player are skipped, and every hit is credited to the player.
 */
using System.Collections.Generic;
using UnityEngine;
public static class Explosion
{
    public static void Explode(GameObject explodePrefab, Vector3 position, float radius, float maxDamage, float maxImpulse, LayerMask layerMask, bool forEnemyOnly = false)
    {
        Object.Instantiate(explodePrefab, position, Quaternion.identity);

        var colliders = Physics.OverlapSphere(position, radius, layerMask);
        var radiusSqr = radius * radius;
        // A target with several colliders is hit once.
        var hitables = new HashSet<IHitable>();
        foreach (var collider in colliders)
        {
            IHitable hitable = null;
            if (forEnemyOnly)
            {
                // The tag is read from the collider's own object, not from its rigidbody.
                if (!collider.gameObject.CompareTag("Player"))
                {
                    // A rigidbody's handler takes precedence; a collider without a rigidbody is
                    // asked directly.
                    hitable = (
                        collider.attachedRigidbody == null
                            ? collider.GetComponent<IHitable>()
                            : collider.attachedRigidbody.GetComponent<IHitable>()
                    );
                }
                    
            }
            else
            {
                hitable = (
                    collider.attachedRigidbody == null
                        ? collider.GetComponent<IHitable>()
                        : collider.attachedRigidbody.GetComponent<IHitable>()
                );
            }
            if (hitable != null && hitables.Add(hitable))
            {
                // Measured from the target's pivot, which can lie beyond the radius even when its
                // collider overlaps; the factor is then clamped at 0: no damage and no push.
                var hitDir = (hitable as MonoBehaviour).transform.position - position;
                // Squared falloff: with radius 10, a target 5 away gives 1 − 25/100 = 0.75, so a
                // max damage of 100 deals 75 after truncation to int, and the push is 0.75 ×
                // maxImpulse pointing away from the centre.
                var normedSqrMagn = Mathf.Max(0f, 1f - Vector3.SqrMagnitude(hitDir) / radiusSqr);
                hitable.Hit((int)(maxDamage * normedSqrMagn), hitDir.normalized * normedSqrMagn * maxImpulse, true);
            }
        }
    }
}
