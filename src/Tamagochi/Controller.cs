/*
 * Runs the dog-care sequence. stepOrder lists indices into both actionSteps and tools, so one
 * index picks a step and its button. After a fixed 9.4-second intro, NextStep activates one step
 * with its narration, button and idle dog. Pressing the button starts dragging: Update2 makes the
 * tool follow the pointer and feeds DragTool, and releasing the button stops it. A finished step
 * runs endStep, waits its endWait and advances. Past the last index, the dog sleeps and End
 * follows 7 seconds later. Restart reloads the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using EvraTro;

using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tamagochi
{
    using static ManagerSound;
    using static Utils;

	public class Controller : Level
	{
		public ActionStep[] actionSteps;
		public ToolSelectionItem[] tools;
		public GameObject tool;
		public GameObject dogParent;
		public bool dragging;
		/// <summary>
		/// Holds the step indices in order. Each value must be valid for both actionSteps and
		/// tools.
		/// </summary>
		public int[] stepOrder;
		public AudioClip sleepAudio;
		public int active_id = -1;

		/// <summary>
		/// Position in stepOrder. It stays -1 until the first NextStep.
		/// </summary>
		int actualStep = -1;


		void Awake() {
			ActionStep.controller = this;
			ToolSelectionItem.controller = this;
		}



		protected override void Start2()
		{
			tool.SetActive(false);
			foreach (ActionStep step in actionSteps) {
				step.GetComponent<Collider2D>().enabled = false;
				step.gameObject.SetActive(false);
			}

			foreach (ToolSelectionItem tool in tools) {
				tool.active = false;
			}

			StartCoroutine(Utils.ActionRoutine(9.4f, () => { 
				print("Action working");
				NextStep();
			}));
		}

		protected override void Restart2()
		{
			print("Restarting Tamagochi...");
			Singleton<Transition>.Instance.GoToScene("Tamagochi");
		}

		protected override void Update2() {
			if (dragging) {
				// Only x and y follow the pointer; the tool keeps its own depth.
				float zCoord = this.tool.transform.position.z;
				Vector3 toolPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				toolPosition.z = zCoord;
				this.tool.transform.position = toolPosition;
				actionSteps[active_id].DragTool();
			}
		}

		//Used by the selected action step tool to see if we are dragging
		public void StartDragging() {
			// The step's collider is enabled only during a press, so mouse entry and exit reach
			// the step only while the tool is held.
			int id = stepOrder[actualStep];
			active_id = id;
			actionSteps[id].active = true;
			actionSteps[id].GetComponent<Collider2D>().enabled = true;
			actionSteps[id].StartDragging();
			dragging = true;
			tool.SetActive(true);
		}

		public void StopDragging() {
			int id = stepOrder[actualStep];
			actionSteps[id].active = false;
			actionSteps[id].GetComponent<Collider2D>().enabled = false;
			actionSteps[id].StopDragging();
			dragging = false;
			tool.SetActive(false);
		}

		//Used to animate the dog when he should get caressed
		public void AnimateDog(int childIndex, string animationName, string loopAnimation, float loopTime, string nextAnimation) {
			int childs = dogParent.transform.childCount;
			for (int i = 0; i < childs; i++){
				dogParent.transform.GetChild(i).gameObject.SetActive(false);
			}
			// All dog variants are hidden, and only the child at childIndex is shown.
			Transform dogSelection = dogParent.transform.GetChild(childIndex);
			dogSelection.gameObject.SetActive(true);
			SkeletonAnimation dogSkeleton = dogSelection.GetComponent<SkeletonAnimation>();
			// animationName plays once and the optional loop is queued after it. nextAnimation is
			// then queued with loopTime as its delay. Idle calls pass an empty loop and 0.
			dogSkeleton.AnimationState.SetAnimation(0, animationName, false);
			if (loopAnimation != string.Empty)
				dogSkeleton.AnimationState.AddAnimation(0, loopAnimation, true, 0f);
			dogSkeleton.AnimationState.AddAnimation(0, nextAnimation, true, loopTime);
		}

		public void NextStep() {
			actualStep++;

			//Has reached the end
			if (actualStep >= stepOrder.Length) {
				StartCoroutine(TamagochiEnd());
				return;
			}

			actionSteps[stepOrder[actualStep]].gameObject.SetActive(true);
			ManagerSound.StopType(SoundType.NARRATION);
			ManagerSound.PlayNarration(actionSteps[stepOrder[actualStep]].instruction);
			tools[stepOrder[actualStep]].active = true;
			AnimateDog(actionSteps[stepOrder[actualStep]].dogIndex, actionSteps[stepOrder[actualStep]].idleDog, string.Empty, 0, actionSteps[stepOrder[actualStep]].idleDog);
		}

		public void EndStep() {
			StartCoroutine(endStep());
		}

		IEnumerator endStep() {
			ManagerSound.PlayEffect(Singleton<Main>.Instance.goodAnswer);
			// actualStep still names the finished step here. NextStep advances it only after
			// endWait.
			Wallet.instance.StarsExplosion(42, tools[stepOrder[actualStep]].GetComponent<RectTransform>().UI2world());
			tool.SetActive(false);
			tools[stepOrder[actualStep]].active = false;
			actionSteps[stepOrder[actualStep]].Disable();

			yield return new WaitForSeconds(actionSteps[stepOrder[actualStep]].endWait);

			NextStep();
		}

		IEnumerator TamagochiEnd() {
			// The closing animation always uses dog child 2.
			AnimateDog(2, "Dog03 Sleep", string.Empty, 0f, "Dog03 Sleep");
			ManagerSound.PlayNarration(sleepAudio);
			yield return new WaitForSeconds(7f);

			End();
		}
	}
}
