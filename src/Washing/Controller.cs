/*
 * Runs a washing level as a fixed sequence of steps; the arrays tools, goAreas, goParticles,
 * transformTools, toolParticles and audiosActions are indexed in parallel by step. Next opens step
 * currentLevel and closes the previous one. Each drag callback spends frame time from dragAcc,
 * moves the tool and particle to the pointer, and calls Next once the time runs out. Some
 * callbacks also fade an overlay image as they go.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvraTro;

namespace Washing
{
	public class Controller : Level
	{
		[Header("References")]
		public Tool[] tools;
		public GameObject[] goAreas;
		public GameObject[] goParticles;
		public RectTransform[] transformTools;
		public Transform[] toolParticles;
		public AudioClip[] audiosActions;
		public AudioClip[] audiosEffects;
		

		public Image dirtImage;
		public Image stainsImage;
		public Image mateImage;

		[Header("Hand animation")]
		public Animator handAnimator;

		// Info
		public float dragDuration = 4f;
		/// <summary>
		/// Seconds of dragging left in the current step, reset to dragDuration by Next.
		/// </summary>
		private float dragAcc = 0f;
		private RectTransform currentTransformTool;
		private Transform currentParticleTool; 
		public string animationHandFrotar = "Frotar";
		public string animationHandStop = "Stop";

		protected override void Start2 ()
		{
			// Opaque white restores the dirt, stain and matte overlays when the level starts or
			// restarts.
			dirtImage.color = Color.white;
			stainsImage.color = Color.white;
			mateImage.color = Color.white;

			foreach (var area in goAreas)
			{
				area.SetActive(false);
			}

			foreach (var particle in goParticles)
			{
				// Particle entries may be null for steps that have no area particles.
				if (particle != null)
					particle.SetActive(false);
			}

			foreach (var tool in transformTools)
			{
				tool.gameObject.SetActive(false);
			}

			foreach (var particleTool in toolParticles)
			{
				particleTool.gameObject.SetActive(false);
			}

			Next();
		}

		protected override void Restart2 ()
		{
			Start2();
		}

		private void Next ()
		{
			// The previous step's tool particle is hidden before the next one becomes current.
			if (currentParticleTool != null)
				currentParticleTool.gameObject.SetActive(false);

			// Once currentLevel reaches goAreas.Length, no new step opens and only the last one is
			// closed.
			if (currentLevel < goAreas.Length)
			{
				dragAcc = dragDuration;
				goAreas[currentLevel].SetActive(true);
				tools[currentLevel].Select();
				currentTransformTool = transformTools[currentLevel];
				currentTransformTool.gameObject.SetActive(true);
				currentTransformTool.anchoredPosition = Vector2.zero;
				currentParticleTool = toolParticles[currentLevel];
				// The narration is started one frame later by the Sound coroutine.
				StartCoroutine(Sound(currentLevel));

				handAnimator.Play(animationHandFrotar);

				if (goParticles[currentLevel] != null)
					goParticles[currentLevel].SetActive(true);
				
			}

			if (currentLevel > 0)
			{
				goAreas[currentLevel-1].SetActive(false);
				tools[currentLevel - 1].Unselect();
				transformTools[currentLevel-1].gameObject.SetActive(false);
				if (goParticles[currentLevel-1] != null)
					goParticles[currentLevel-1].SetActive(false);
			}
			// currentLevel always counts one past the step that is open.
			currentLevel ++;
		}

		IEnumerator Sound (int i)
		{
			yield return null;
			ManagerSound.PlayNarration(audiosActions[i]);
		}

		public void CallbackAreaStopAnimator ()
		{
			handAnimator.Play(animationHandStop);
		}

		public void CallbackAreaBegin ()
		{
			currentParticleTool.gameObject.SetActive(true);
		}

		public void CallbackAreaEnd ()
		{
			currentParticleTool.gameObject.SetActive(false);
		}

		public void CallbackAreaManguera1 (DragArea area)
		{
			dragAcc -= Time.deltaTime;
			// Alpha is dragAcc/5, so with dragDuration 4 the stains start at 0.8 and fade toward 0
			// as dragging continues.
			stainsImage.color = new Color(1, 1, 1, dragAcc / 5);
			currentTransformTool.transform.position = Input.mousePosition;

			// Maps the pointer's screen fraction onto 0 to twice the camera's x (and y below):
			// with the camera at x 5, the left edge gives 0, the middle 5 and the right edge 10.
			float x = Input.mousePosition.x / Screen.width * Camera.main.transform.position.x * 2;
			float y = Input.mousePosition.y / Screen.height * Camera.main.transform.position.y * 2;
			currentParticleTool.position = new Vector3(x, y, 0);


			// The step ends with 0.05 seconds left, so with dragDuration 4 it takes about 3.95
			// seconds of dragging; the overlay is then set to ManagerPalette.TransparentWhite.
			if (dragAcc <= 0.05f)
			{
				stainsImage.color = ManagerPalette.TransparentWhite;
				Next();
			}
		}

		public void CallbackAreaManguera2 (DragArea area)
		{
			dragAcc -= Time.deltaTime;
			currentTransformTool.transform.position = Input.mousePosition;
			float x = Input.mousePosition.x / Screen.width * Camera.main.transform.position.x * 2;
			float y = Input.mousePosition.y / Screen.height * Camera.main.transform.position.y * 2;
			currentParticleTool.position = new Vector3(x, y, 0);

			if (dragAcc <= 0.05f)
			{
				Next();
			}
		}

		public void CallbackAreaEnjabonar (DragArea area)
		{
			dragAcc -= Time.deltaTime;
			currentTransformTool.transform.position = Input.mousePosition;
			currentTransformTool.transform.position = Input.mousePosition;
			float x = Input.mousePosition.x / Screen.width * Camera.main.transform.position.x * 2;
			float y = Input.mousePosition.y / Screen.height * Camera.main.transform.position.y * 2;
			currentParticleTool.position = new Vector3(x, y, 0);

			if (dragAcc <= 0.05f)
			{
				Next();
			}
		}

		public void CallbackAreaAbrillantar (DragArea area)
		{
			dragAcc -= Time.deltaTime;
			currentTransformTool.transform.position = Input.mousePosition;
			currentTransformTool.transform.position = Input.mousePosition;
			float x = Input.mousePosition.x / Screen.width * Camera.main.transform.position.x * 2;
			float y = Input.mousePosition.y / Screen.height * Camera.main.transform.position.y * 2;
			currentParticleTool.position = new Vector3(x, y, 0);

			if (dragAcc <= 0.05f)
			{
				Next();
			}
		}
		public void CallbackAreaCepillar (DragArea area)
		{
			dragAcc -= Time.deltaTime;
			// Same fade as the stains, applied to the dirt overlay for this step.
			dirtImage.color = new Color(1, 1, 1, dragAcc / 5);
			currentTransformTool.transform.position = Input.mousePosition;
			currentTransformTool.transform.position = Input.mousePosition;
			float x = Input.mousePosition.x / Screen.width * Camera.main.transform.position.x * 2;
			float y = Input.mousePosition.y / Screen.height * Camera.main.transform.position.y * 2;
			currentParticleTool.position = new Vector3(x, y, 0);

			if (dragAcc <= 0.05f)
			{
				dirtImage.color = ManagerPalette.TransparentWhite;
				Next();
			}
		}
		public void CallbackAreaFrotar (DragArea area)
		{
			dragAcc -= Time.deltaTime;
			// The matte overlay fades here but is not snapped to transparent when the step ends.
			mateImage.color = new Color(1, 1, 1, dragAcc / 5);
			currentTransformTool.transform.position = Input.mousePosition;
			currentTransformTool.transform.position = Input.mousePosition;
			float x = Input.mousePosition.x / Screen.width * Camera.main.transform.position.x * 2;
			float y = Input.mousePosition.y / Screen.height * Camera.main.transform.position.y * 2;
			currentParticleTool.position = new Vector3(x, y, 0);

			if (dragAcc <= 0.05f)
			{
				Next();
				// After this step closes, End is called 1.5 seconds later.
				StartCoroutine(Utils.ActionRoutine(1.5f, delegate{
					End();
				}));
				
			}
		}
	}
}
