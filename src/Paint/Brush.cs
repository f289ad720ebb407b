using System.Collections.Generic;
using UnityEngine;
using System;

namespace Paint
{
    [Serializable]
    public class Brush
    {
        [Serializable]
        public class ArrayFloats
        {
            public float[] array;
        }

        public bool growOnMove;
        public int size = 10;
        public List<ArrayFloats> original = new List<ArrayFloats>();
        /// <summary>
        /// Resamples the authored grid to size x size by nearest neighbour. For example, with size
        /// 10 and 5 rows, j = 5 maps to round(0.5*4) = 2. Row j reads a row of original (scaled
        /// from original.Count) and column i a column of it (scaled from original[0].array.Length),
        /// so the pattern keeps its orientation and a non-square grid is resampled too.
        /// </summary>
        public float[,] GetMatrix(int size)
        {
            float[,] mat = new float[size, size];

            for(int j = 0; j < size; j++)
            {
                int originalJ = Mathf.RoundToInt((float)j / size * (original.Count - 1));
                for (int i = 0; i < size; i++)
                {
                    int originalI = Mathf.RoundToInt((float)i / size * (original[0].array.Length - 1));
                    mat[j, i] = original[originalJ].array[originalI];
                }
            }

            return mat;
        }

    }
}
