using UnityEngine;

/// <summary>
/// The shop's camera; view point i frames item i.
/// </summary>
public class ItemCameraController : MonoBehaviour
{
    [SerializeField] private Transform[] viewPoints;

    public void LookAtItem(int index)
    {
        transform.position = viewPoints[index].position;
        transform.rotation = viewPoints[index].rotation;
    }
}
