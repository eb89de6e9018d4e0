/*
 * Orders transforms by squared distance from a fixed point, nearer first; differences below
 * Mathf.Epsilon count as equal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DistanceComparer : IComparer<Transform>
{
    private Vector3 position;

    public DistanceComparer(Vector3 pos)
    {
        // The point is captured once, so later movement of the source is not followed.
        position = pos;
    }

    public int Compare(Transform x, Transform y)
    {
        var xDistSquared = Vector3.SqrMagnitude(x.position - position);
        var yDistSquared = Vector3.SqrMagnitude(y.position - position);

        if (Mathf.Abs(xDistSquared - yDistSquared) < Mathf.Epsilon)
            return 0;
        return xDistSquared < yDistSquared ? -1 : 1;
    }
}
