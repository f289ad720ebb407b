/*
 * Holds the dots that Sums.Controller switches on to picture an operand.
 */
using UnityEngine;

using EvraTro;

namespace Sums {
	public class VisualNumber : MonoBehaviour
	{
		public GameObject[] dotsGameObjects;

		public GameObject[] GetDots() {
			return dotsGameObjects;
		}
	}

}
