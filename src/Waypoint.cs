/*
 * A node in a waypoint graph; neighbours lists the next nodes, and the editor draws them as green
 * links.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    public Waypoint[] neighbours;

    /// <summary>
    /// Returns random neighbor or null if no neighbors.
    /// </summary>
    public Waypoint GetRandomNeighbor()
    {
        // The int overload of Random.Range excludes its maximum, so each index from 0 to Length-1
        // can be picked.
        return neighbours.Length > 0 ? neighbours[Random.Range(0, neighbours.Length)] : null;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, 2.0f);

        foreach (Waypoint neighbour in neighbours)
        {
            Debug.DrawLine(transform.position, neighbour.transform.position, Color.green);
        }
    }
}
