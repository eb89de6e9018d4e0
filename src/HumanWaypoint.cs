/*
 * Sets the gizmo colour to red whenever the editor draws scene gizmos.
 */
using UnityEngine;

public class HumanWaypoint : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
    }
}
