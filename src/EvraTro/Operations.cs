using UnityEngine;

namespace EvraTro
{
    /// <summary>
    /// x + y = z.
    /// </summary>
    public class Operation
    {
        public int x, y, z;
    }

    public static class Operations
    {
        /// <summary>
        /// z from min to max, both included, and x and y at least 1, so min must be 2 or more.
        /// </summary>
        public static Operation Addition(int min, int max)
        {
            Operation o = new Operation();
            o.z = Random.Range(min, max + 1);
            o.x = Random.Range(1, o.z);
            o.y = o.z - o.x;
            return o;
        }
    }
}
