/*
 * Swaps a character for a ragdoll. It spawns the ragdoll prefab, copies the current pose onto it,
 * hides this object, and then can push the new bodies with an explosion or a punch.
 */
using UnityEngine;

public class RagdollHelper : MonoBehaviour
{
    public GameObject ragdoll;
    public GameObject newModel;

    public Transform Load()
    {
        newModel = Instantiate(ragdoll, transform.position, transform.rotation);
        newModel.transform.parent = transform.parent;

        // Bones are matched by index, so both hierarchies must list their transforms in the same
        // order. The ragdoll must have at least as many transforms as this object has.
        var bones = GetComponentsInChildren<Transform>();
        var newBones = newModel.GetComponentsInChildren<Transform>();
        Transform originBone = null;

        for (int i = 0; i < bones.Length; i++)
        {
            newBones[i].position = bones[i].position;
            newBones[i].rotation = bones[i].rotation;
            // The hips bone is returned as the body's origin. If several names match, the last one
            // wins; if none match, the result is null.
            if (newBones[i].name.Contains("Hips") || newBones[i].name.Contains("hips"))
            {
                originBone = newBones[i];
            }
        }
        gameObject.SetActive(false);
        return originBone;
    }

    public void ExplosionLoad(Vector3 explosionPosition, float explosionForce)
    {
        Load();
        var rigids = newModel.GetComponentsInChildren<Rigidbody>();
        foreach (var rigid in rigids)
        {
            // Every rigidbody uses a fixed explosion radius of 100.
            rigid.AddExplosionForce(explosionForce, explosionPosition, 100);
        }
    }

    public void PunchLoad(Vector3 explosionPosition, float explosionForce)
    {
        var bone = Load();
        if (bone != null)
        {
            var hips = bone.GetComponent<Rigidbody>();
            if (hips != null)
            {
                // Sets the hips velocity directly instead of adding force. The body moves away
                // from explosionPosition at a speed of explosionForce.
                hips.velocity = (bone.position - explosionPosition).normalized * explosionForce;
            }
        }
    }
}
