/*
 * Serializable copy of a Vector3's three floats for binary writing; FromVector3 and ToVector3
 * convert field by field in both directions.
 */
using UnityEngine;

namespace GartaLin.Services
{
    [System.Serializable]
    public struct Vector3Serializable
    {
        public float x, y, z;

        public Vector3Serializable(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }

        public static Vector3Serializable FromVector3(Vector3 vec)
        {
            return new Vector3Serializable(vec.x, vec.y, vec.z);
        }
    }
}
