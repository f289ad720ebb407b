/*
 * Runs a tracing level: shapes are queued (in order when debug is set, otherwise shuffled) and
 * shown one at a time. A hint hand loops along each shape's segment path. When Form reports a
 * shape fully painted, Next plays the answer feedback, animates the shape out, destroys it and
 * loads the next one or ends the level. Awake must run before any Form.Init, because forms read
 * their colours and gap from the static Form.controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvraTro;

namespace Tracing
{
	public class Controller : Level
	{
		public bool debug;
		public int iterations;

		[Header("Hand")]
		public GameObject handPrefab;
		private GameObject handInstance;
		private IEnumerator handRoutine;
		public float handCycleDelay;
		public float handSpeed = 200f;

		public Animator areaAnimator;
		[Header("Aniamtions")]
		public float durationAnimation = 1f;
		public string outAnimation = "out";
		public string inAnimation = "in";

		[Header("References")]
		public ProgressBar bar;
		public Transform itemParent;
		public GameObject[] items;
		/// <summary>
		/// Queue of prefabs still to show; In always takes the front entry.
		/// </summary>
		[HideInInspector] List<GameObject> leftItems;

		public Color unpaintedColor = Color.white;
		public Color paintedColor = Color.green;
		public int paintGap = 1;
		public float answerWaitDuration = 1f;

		void Awake ()
		{
			Form.controller = this;
		}

		protected override void Start2 ()
		{
			leftItems = new List<GameObject>();

			if (debug)
			{
				// Debug mode shows every item, in inspector order.
				iterations = items.Length;
				foreach (var item in items)
				{
					leftItems.Add(item);
				}
			}
			else
			{
				int[] random = Utils.ShuffledIndexArray(items.Length);
				foreach (var item in random)
				{
					leftItems.Add(items[item]);
				}
			}

			// A single hand object is reused for every shape and hidden until its hint routine
			// starts.
			handInstance = Instantiate(handPrefab, itemParent);
			handInstance.SetActive(false);

			Next();
		}

		protected override void Restart2 ()
		{
			// A restart always reshuffles, even in debug mode.
			int[] random = Utils.ShuffledIndexArray(items.Length);

			leftItems.Clear();
			foreach (var item in random)
			{
				leftItems.Add(items[item]);
			}

			Next();
		}

		public void Next(GameObject item = null)
		{
			// The bar shows progress before this step is counted: with 5 iterations and
			// currentLevel 2 it is set to 0.4.
			bar.SetAmount(currentLevel / (float) iterations);

			if (currentLevel < iterations && leftItems.Count > 0)
			{
				// A null item means no shape is on screen yet, so the first shape loads without
				// answer feedback.
				if (item == null)
				{
					In();
				}
				else
				{
					Answer(true);
					StartCoroutine(OutRoutine(item, In));
				}
				currentLevel ++;
			}
			else
			{
				StartCoroutine(OutRoutine(item, End));
			}
		}

		IEnumerator OutRoutine(GameObject item, System.Action endCallback)
		{
			handInstance.SetActive(false);
			// Stops the looping hint so it cannot show the hand over the outgoing shape.
			StopCoroutine(handRoutine);

			yield return new WaitForSeconds(answerWaitDuration);

			areaAnimator.Play(outAnimation);

			yield return new WaitForSeconds(durationAnimation);

			// The finished shape is destroyed only after the out animation has played.
			Destroy(item);

			endCallback();
		}

		void In()
		{
			LoadItem(leftItems[0]);
			leftItems.RemoveAt(0);
			areaAnimator.Play(inAnimation);
		}

		private void LoadItem(GameObject item)
		{
			GameObject itemGo = Instantiate(item, itemParent);
			Form itemForm = itemGo.GetComponent<Form>();
			itemForm.Init();
			itemForm.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

			// Moving the hand to the last sibling draws it above the newly created shape in the
			// UI.
			handInstance.transform.SetAsLastSibling();

			// The routine is kept in handRoutine so OutRoutine can stop this exact instance.
			StartCoroutine(handRoutine = HandRoutine(itemForm));
		}

		IEnumerator HandRoutine(Form f)
		{
			// The first hint waits for the in animation plus one cycle delay.
			yield return new WaitForSeconds(handCycleDelay + durationAnimation);

			Hand.Pair[] positions = f.GetPath();

			while (true)
			{
				handInstance.transform.position = positions[0].pos;
				handInstance.SetActive(true);

				for (int i = 1; i < positions.Length; i ++)
				{
					// A jump flag on the previous point skips the next leg: with 5 points and a
					// jump on point 2, the hand moves 0→1→2, appears at 3 without sliding, then
					// slides 3→4. The check never skips the final leg.
					if (positions[i-1].jump && i < positions.Length - 1)
					{
						i ++;
					}

					float t = 0f;
					// Leg time is distance over handSpeed, so the hand moves at a constant speed;
					// a zero-length leg has zero duration and is passed at once.
					float duration = Vector2.Distance(positions[i-1].pos, positions[i].pos) / handSpeed;
					while (t < duration)
					{
						yield return null;
						t += Time.deltaTime;

						handInstance.transform.position = Vector2.Lerp(positions[i-1].pos, positions[i].pos, t / duration);
					}
				}

				handInstance.SetActive(false);
				yield return new WaitForSeconds(handCycleDelay);
			}
		}
	}
}
