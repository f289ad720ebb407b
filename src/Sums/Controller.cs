/*
 * Drives the addition game. GenerateSum shows two operands as digits and as sets of dots. The
 * player answers either through numbered buttons (Answer) or by firing the cannon to load rocks
 * one at a time (AddOne), then checking or emptying the count. accumulatedAnswer holds the cannon
 * count, and accumulatedDisabled locks cannon, check and reset while an animation delay runs.
 * During the first level, a tutorial hand moves between the cannon, check and reset targets.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

using EvraTro;

namespace Sums {
	using static ManagerSound;

	public class Controller : Level {
		Operation operation;

		[Header("Refs")]
		public Text x_Text;
		public Text y_Text;
		public Text z_Text;
		public Text accumulatedT;
		public VisualNumber x_Visual;
		public VisualNumber y_Visual;
		public GameObject[] rocks;
		public ProgressBar bar;
		public Hand hand;
		public Transform canonTransform;
		public Transform checkTransform;
		public Transform resetTransform;
		public AudioClip[] numbers;

		[Header("Canon animator")]
		public AudioClip canonSound;
		public Animator canonAnimator;
		public string canonAddAnimation;

		[Header("Train animator")]
		public Animator trainAnimator;
		public string trainAddTrigger;
		public string trainResetAnimation;
		public string trainGoodAnimation;
		public AudioClip trainGoodSound;

        GameObject[] xDots;
        GameObject[] yDots;

		[Space]
		public int minSumValue = 4;
		[Space]
		public int maxSumValue = 9;
		public int iterations = 4;

		// ! Animation
		public float canonAddDuration = 1f;
		public float trainAddDuration = 1f;
		public float trainResetDuration = 1f;
		public float trainGoodDuration = 1f;

		public int accumulatedAnswer = 0;
		public bool accumulatedDisabled = false;

		protected override void Start2() {
            Number.controller = this;

            xDots = x_Visual.GetDots();
            yDots = y_Visual.GetDots();

			// lifes is set to iterations and serves as the number of correct button answers that
			// ends the game.
			lifes = iterations;
			accumulatedAnswer = 0;
			accumulatedDisabled = false;
			currentLevel = 0;
			GenerateSum();

			hand.ClickStatic();
			hand.transform.position = canonTransform.position;
		}

		protected override void Restart2() {

			lifes = iterations;
			accumulatedAnswer = 0;
			bar.SetAmount(0f);
			accumulatedDisabled = false;
			currentLevel = 0;

			GenerateSum();
		}

		void GenerateSum() {
			operation = Operations.Addition(minSumValue, maxSumValue);

			x_Text.text = "" + operation.x;
			y_Text.text = "" + operation.y;
			z_Text.text = string.Empty;

			// Dot i is lit when i is below the operand, so x = 3 lights dots 0 to 2. yDots is
			// indexed with the length of xDots.
			for(int i = 0; i < xDots.Length; i++) {
				xDots[i].SetActive(i < operation.x);
				yDots[i].SetActive(i < operation.y);
			}
		}

		public void Answer(int i) {
			// operation.z is treated as the correct sum. The next sum appears after a one-second
			// delay.
			if(i == operation.z) {
				z_Text.text = "" + operation.z;
				currentLevel++;

				StartCoroutine(Utils.ActionRoutine(1f, () => { 
					GenerateSum();
				}));

                AddScore(1);
				Answer(true);

                // Ends when currentLevel reaches lifes, that is after iterations correct answers.
                if(currentLevel >= lifes) {
                    End();
                }
			} else {
                Answer(false);
            }
		}

		public void AddOne() {
			if(accumulatedDisabled) return;


			// The count cannot exceed maxSumValue. Extra presses only play the wrong-answer sound.
			if(accumulatedAnswer >= maxSumValue) {
				if(Singleton<Main>.Instance != null) {
					ManagerSound.PlayEffect(Singleton<Main>.Instance.wrongAnswer);
				}
				return;
			} 
				
			accumulatedDisabled = true;

			accumulatedAnswer++;
			
			ManagerSound.StopType(SoundType.NARRATION);
			// Clips are indexed by the new count, so numbers needs an entry for every value from 1
			// to maxSumValue.
			ManagerSound.PlayNarration(numbers[accumulatedAnswer]);
			ManagerSound.PlayEffect(canonSound);

			// if is the first level, move the hand after we click enough number 
			if(currentLevel == 0 && hand != null) {
				if(accumulatedAnswer == operation.z) {
					hand.transform.position = checkTransform.position;
				} else if(accumulatedAnswer > operation.z) {
					hand.transform.position = resetTransform.position;
				}
			}

			this.accumulatedT.text = "" + accumulatedAnswer;
			canonAnimator.Play(canonAddAnimation);

			// Input stays locked for canonAddDuration plus trainAddDuration. The rock for count n
			// is rocks[n-1].
			StartCoroutine(Utils.ActionRoutine(canonAddDuration, () => {
				rocks[accumulatedAnswer-1].SetActive(true);
				trainAnimator.SetTrigger(trainAddTrigger);

				StartCoroutine(Utils.ActionRoutine(trainAddDuration, () => {
					accumulatedDisabled = false;
				}));
			}));
		}

		public void CheckAnswer() {

			if(accumulatedDisabled) return;


			if(accumulatedAnswer == operation.z) {
				currentLevel++;
				// Progress is correct checks over iterations, so 2 of 4 fills half the bar.
				bar.SetAmount((float)currentLevel / iterations);

				Answer(true);
				Hit();
				
				// The hand is destroyed after the first success. Later hand != null checks then
				// fail, because Unity treats destroyed objects as null.
				if(currentLevel == 1 && hand != null) {
					Destroy(hand.gameObject);
				}

				trainAnimator.Play(trainGoodAnimation);
				ManagerSound.PlayEffect(trainGoodSound);

				accumulatedDisabled = true;

				for(int i = 0; i < rocks.Length; i++) {
					rocks[i].SetActive(i < accumulatedAnswer);
				}
		
				// Input stays locked until the success animation ends. Then the count resets and a
				// new sum is generated.
				StartCoroutine(Utils.ActionRoutine(trainGoodDuration, () => {
					accumulatedDisabled = false;
					accumulatedAnswer = 0;
					GenerateSum();
				}));
			} else {
				Answer(false);
			}
		}

		public void ResetAnswer() {
			if(accumulatedDisabled) return;

			if(accumulatedAnswer == 0) return;

			accumulatedDisabled = true;

			trainAnimator.Play(trainResetAnimation);
			StartCoroutine(Utils.ActionRoutine(trainResetDuration, () => {
				accumulatedDisabled = false;
			}));

			// The counter clears at once, while input stays locked for trainResetDuration.
			accumulatedAnswer = 0;

			if(currentLevel == 0 && hand != null) {
				hand.transform.position = canonTransform.position;
			}
		}
	}
}
