/*
 * Finds where an infinite line, given by a point and direction, crosses a plane given by a normal
 * and a point on it.
 */
using UnityEngine;

namespace TALDAREN
{
    /// <summary>
    /// ベクトルと平面の交点を求める.
    /// </summary>
    public class MathUtility
    {
        public static bool LinePlaneIntersection( out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint )
        {
            intersection = Vector3.zero;

            float length;
            float dotNumerator;

            dotNumerator = Vector3.Dot( planePoint - linePoint, planeNormal );
            length = Vector3.Dot( lineVec, planeNormal );

            // A zero dot product means the line runs parallel to the plane. The method then
            // returns false and intersection stays Vector3.zero.
            if ( length != 0.0f )
            {
                // length becomes the line parameter t. Example: linePoint (0,0,0), lineVec
                // (0,2,0), planePoint (0,4,0), normal (0,1,0) gives 4 / 2 = 2, so the point is
                // (0,4,0). t is not clamped, so the point can lie behind linePoint.
                length = dotNumerator / length;

                Vector3 offset =  lineVec;
                offset = offset * length;
                
                intersection = linePoint + offset;
                
                return true;
            }

            return false;
        }
    }
}
