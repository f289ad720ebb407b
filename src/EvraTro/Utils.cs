using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace EvraTro
{
    public static class Utils
    {
        public static IEnumerator ActionRoutine(float delay, Action a)
        {
            yield return new WaitForSeconds(delay);
            a();
        }

        /// <summary>
        /// Calls a once a frame with the progress from 0 to 1 over duration, and last with 1.
        /// </summary>
        public static IEnumerator ActionLoopRoutine(float duration, Action<float> a)
        {
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                a(t / duration);
                yield return null;
            }
            a(1f);
        }

        /// <summary>
        /// The last child that is active itself, or null.
        /// </summary>
        public static Transform GetLastActive(Transform t)
        {
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                if (t.GetChild(i).gameObject.activeSelf)
                    return t.GetChild(i);
            }
            return null;
        }

        public static void ShuffleArray<T>(T[] array)
        {
            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (array[i], array[j]) = (array[j], array[i]);
            }
        }

        /// <summary>
        /// Shuffles both arrays with the same permutation, so entries at the same index stay
        /// together.
        /// </summary>
        public static void ShuffleArray2<T, U>(T[] a, U[] b)
        {
            for (int i = a.Length - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (a[i], a[j]) = (a[j], a[i]);
                (b[i], b[j]) = (b[j], b[i]);
            }
        }

        /// <summary>
        /// 0 to n - 1 in random order.
        /// </summary>
        public static int[] ShuffledIndexArray(int n)
        {
            int[] indexes = new int[n];
            for (int i = 0; i < n; i++)
                indexes[i] = i;

            ShuffleArray(indexes);
            return indexes;
        }

        public static Color[] ColoredArray(Color c, int n)
        {
            Color[] colors = new Color[n];
            Array.Fill(colors, c);
            return colors;
        }

        /// <summary>
        /// A new texture with the pixels of the sprite's rectangle in its texture.
        /// </summary>
        public static Texture2D GetSubtexture(Sprite s)
        {
            Rect r = s.textureRect;
            Texture2D t = new Texture2D((int)r.width, (int)r.height);
            t.SetPixels(s.texture.GetPixels((int)r.x, (int)r.y, (int)r.width, (int)r.height));
            t.Apply();
            return t;
        }

        /// <summary>
        /// The world position of a UI element; the UI is in screen space.
        /// </summary>
        public static Vector3 UI2world(this RectTransform rt)
        {
            return Camera.main.ScreenToWorldPoint(rt.position);
        }
    }
}
