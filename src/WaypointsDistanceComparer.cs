/*
 * Orders waypoints by the squared distance of their transforms from a fixed point, nearer first;
 * distances differing by less than Mathf.Epsilon compare as equal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaypointsDistanceComparer : IComparer<Waypoint>
{
    private Vector3 position;

    public WaypointsDistanceComparer(Vector3 pos)
    {
        position = pos;
    }

    public int Compare(Waypoint x, Waypoint y)
    {
        var xDistSquared = Vector3.SqrMagnitude(x.transform.position - position);
        var yDistSquared = Vector3.SqrMagnitude(y.transform.position - position);

        if (Mathf.Abs(xDistSquared - yDistSquared) < Mathf.Epsilon)
            return 0;
        return xDistSquared < yDistSquared ? -1 : 1;
    }
}
