/*
 * Projects point P onto the infinite line through A and B, returning the foot of the
 * perpendicular.
 */
using UnityEngine;

namespace GartaLin.Utils {
    public static class Geometry {
        public static Vector2 GetClosestPoint(Vector2 A, Vector2 B, Vector2 P) {
            Vector2 AP = new Vector2(P.x - A.x, P.y - A.y);
            Vector2 AB = new Vector2(B.x - A.x, B.y - A.y);
            float ab2 = Mathf.Pow(AB.x, 2) + Mathf.Pow(AB.y, 2);
            float ap_ab = AP.x * AB.x + AP.y * AB.y;
            // t is the fraction along AB and is not clamped: A=(0,0), B=(2,0), P=(1,5) gives t=0.5
            // and the point (1,0).
            float t = ap_ab / ab2;
            return new Vector2(A.x + AB.x * t, A.y + AB.y * t);
        }
    }
}
