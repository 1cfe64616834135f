/*
 * Static geometry helpers built on Unity's Bounds, Vector3 and Physics types, with no shared
 * state. OverlapAABBShapes uses a physics sphere query as a coarse pass and then keeps only
 * colliders whose bounds overlap the box. Intersect tests a sphere against a box by clamping the
 * sphere centre into the box. The two line methods project a point onto a segment. IntersectsAABB
 * measures how much of one box's volume lies inside another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CyterixPhysics
{
    public static CyterixSTL.List<Collider> OverlapAABBShapes(Vector3 center, Vector3 extents, int layerMask)
    {
        CyterixSTL.List<Collider> colliders = new CyterixSTL.List<Collider>();
        // The sphere radius is the length of the box's half-diagonal, so the sphere covers the
        // whole box; extents (1,2,2) give radius 3.
        float maxRadius = extents.magnitude;
        maxRadius = Mathf.Max(maxRadius, extents.z);
        Collider[] list = Physics.OverlapSphere(center, maxRadius, layerMask);
        // Narrow pass: two boxes overlap when, on every axis, the gap between centres is at most
        // the sum of half-sizes, and touching counts; with extents.x 1 and collider extents.x 0.5,
        // dx 1.5 passes and 1.6 fails.
        foreach (Collider collider in list)
        {
            float xxe = extents.x + collider.bounds.extents.x;
            float yye = extents.y + collider.bounds.extents.y;
            float zze = extents.z + collider.bounds.extents.z;
            float dx = center.x - collider.bounds.center.x;
            float dy = center.y - collider.bounds.center.y;
            float dz = center.z - collider.bounds.center.z;
            if (Mathf.Abs(dx) <= Mathf.Abs(xxe) && Mathf.Abs(dy) <= Mathf.Abs(yye) && Mathf.Abs(dz) <= Mathf.Abs(zze))
            {
                colliders.Add(collider);
            }
        }
        return colliders;
    }

    /// <summary>
    /// Clamps each coordinate into [min, max] to get the nearest point of the box, so a point
    /// already inside comes back unchanged.
    /// </summary>
    private static Vector3 ClosestPointOnAABB(Vector3 Point, Bounds bounds)
    {
        Vector3 PointOut;
        PointOut.x = (Point.x < bounds.min.x) ? bounds.min.x : (Point.x > bounds.max.x) ? bounds.max.x : Point.x;
        PointOut.y = (Point.y < bounds.min.y) ? bounds.min.y : (Point.y > bounds.max.y) ? bounds.max.y : Point.y;
        PointOut.z = (Point.z < bounds.min.z) ? bounds.min.z : (Point.z > bounds.max.z) ? bounds.max.z : Point.z;
        return PointOut;
    }

    public static bool Intersect(Vector3 center, float radius, Bounds bounds)
    {
        if (bounds.Contains(center))
        {
            return true;
        }
        // Compares squared distances to avoid a square root; with radius 2 and the nearest point
        // offset (1,1,1), sqDist is 3, which is not above 4, so the result is true.
        Vector3 ClosestPoint = ClosestPointOnAABB(center, bounds);
        Vector3 subtract = (center - ClosestPoint);
        float sqDist = subtract.sqrMagnitude;
        if (sqDist > radius * radius)
        {
            return false;           
        }
        return true;                 
    }

    public static float GetPointToLineDistance(Vector3 point, Vector3 line_start, Vector3 line_end)
    {
        Vector3 point_vec = point - line_start;
        Vector3 line_vec = line_end - line_start;

        float Udot = Vector3.Dot(point_vec, line_vec);
        // U is the projection parameter along the segment, 0 at line_start and 1 at line_end; for
        // start (0,0,0), end (2,0,0) and point (1,1,0), U is 0.5, intersect is (1,0,0) and the
        // distance is 1.
        float U = Udot / line_vec.sqrMagnitude; // Faster sqrMagnitude than distance()
        Vector3 intersect = Vector3.zero;
        // Clamping to the endpoints makes this the distance to the segment rather than to the
        // infinite line.
        if (U < 0.0f)
        {
            intersect = line_start;
        }
        else if (U > 1.0f)
        {
            intersect = line_end;
        }
        else
        {
            intersect = line_start + (line_vec * U);
        }

        return Vector3.Distance(point, intersect);
    }
    /// <summary>
    /// Uses the same projection to report which side the point falls: -1 before start, 1 past end,
    /// 0 within the segment, endpoints included.
    /// </summary>
    public static int GetPointInLineState(Vector3 point, Vector3 line_start, Vector3 line_end)
    {
        Vector3 point_vec = point - line_start;
        Vector3 line_vec = line_end - line_start;

        float Udot = Vector3.Dot(point_vec, line_vec);
        float U = Udot / line_vec.sqrMagnitude;
        if (U < 0.0f)
        {
            return -1;
        }
        else if (U > 1.0f)
        {
            return 1;
        }
        return 0;
    }

    // Returns the fraction of contentBound's volume that lies inside containBound.
    public static float IntersectsAABB(Bounds containBound, Bounds contentBound)
    {
        if (contentBound.min.x >= containBound.min.x && contentBound.max.x <= containBound.max.x &&
            contentBound.min.y >= containBound.min.y && contentBound.max.y <= containBound.max.y &&
            contentBound.min.z >= containBound.min.z && contentBound.max.z <= containBound.max.z)
        {
            return 1.0f;
        }

        // A gap on any single axis means no overlap; boxes that only touch fall through and yield
        // a zero-thickness overlap, hence 0.
        if (containBound.max.x < contentBound.min.x || containBound.min.x > contentBound.max.x)
        {
            return 0.0f;
        }
        if (containBound.max.y < contentBound.min.y || containBound.min.y > contentBound.max.y)
        {
            return 0.0f;
        }
        if (containBound.max.z < contentBound.min.z || containBound.min.z > contentBound.max.z)
        {
            return 0.0f;
        }

        // The overlap box runs from the larger of the mins to the smaller of the maxes; content
        // 0..2 on every axis inside container 1..3 gives overlap 1..2, volume 1 over a total of 8,
        // so 0.125.
        Vector3 max = Vector3.zero;
        max.x = Math.Min(contentBound.max.x, containBound.max.x);
        max.y = Math.Min(contentBound.max.y, containBound.max.y);
        max.z = Math.Min(contentBound.max.z, containBound.max.z);

        Vector3 min = Vector3.zero;
        min.x = Math.Max(contentBound.min.x, containBound.min.x);
        min.y = Math.Max(contentBound.min.y, containBound.min.y);
        min.z = Math.Max(contentBound.min.z, containBound.min.z);
        
        Vector3 size = contentBound.max;
        Vector3 minSize = contentBound.min;
        float total = (size.x - minSize.x) * (size.y - minSize.y) * (size.z - minSize.z);
        float intersect = (max.x - min.x) * (max.y - min.y) * (max.z - min.z);
        return intersect / total;
    }
}
