/*
 * Runs the safari photo round. A coroutine pops random animals out of free spots at a shrinking
 * interval. A click on the animal that matches the target picture stores it in the next photo
 * frame and picks a new target. Start2 and Restart2 both reset the shared state (captured list,
 * counters, timings) and start the same coroutine. Next ends the round once currentLevel reaches
 * iterations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using EvraTro;

namespace Safari {

	public class Controller : Level
	{

		[Header("Animals & spots")]
		public List<Animal> animals;
		public List<Spot> spots;

		[Header("Fotos")]
		public Image targetImage;
		public Transform fotosParent;

		// * Settings
		[Space]
		public int iterations = 5;
		[Space]
		public float spotFreqTime = 2.1f;
		public float spotStartTime = 2f;
		public float spotFreqDecreaseTime = .1f;
		public float spotStartDecreaseTime = .15f;
		public int maxWrongAnimals = 7;
		public float gameStartDelayTime = 2f;
		public float gameRestartDelayTime = 2f;
		public float spotShowSpeed = 3f;

		public Foto[] fotosFoto;

		// * Private references
		private List<Animal> animalsCaptured;
		private Animal currentTarget;
		private int wrongAnimals;
		/// <summary>
		/// Copies of the starting timings. Next shrinks the public fields for every target, so
		/// Restart2 restores them from here.
		/// </summary>
		private float _spotFreqTime;
		private float _spotStartTime;
		private IEnumerator routine;

		void Awake() {
			Spot.controller = this;
		}

		protected override void Start2()
		{
			_spotFreqTime = spotFreqTime;
			_spotStartTime = spotStartTime;

			animalsCaptured = new List<Animal>();

			for(int i = 0 ; i < fotosFoto.Length ; i++)
				fotosFoto[i].Alpha(0);

			// AddFoto writes into fotosFoto[currentLevel], so the iteration count is capped at the
			// number of frames.
			if (iterations > fotosFoto.Length)
				iterations = fotosFoto.Length;

			wrongAnimals = 0;
			StartCoroutine(routine = AnimalsRoutine(gameStartDelayTime));
		}

		protected override void Restart2()
		{
			spotFreqTime = _spotFreqTime;
			spotStartTime = _spotStartTime;

			animalsCaptured.Clear();

			for(int i = 0 ; i < fotosFoto.Length ; i++)
				fotosFoto[i].Alpha(0);

			wrongAnimals = 0;
			targetImage.sprite = null;

			StartCoroutine(routine = AnimalsRoutine(gameRestartDelayTime));
		}

		IEnumerator AnimalsRoutine(float wait)
		{
			yield return new WaitForSeconds(wait);
			Next();

			// Runs until the base class reports the game finished. Each tick shows one animal and
			// then waits the current spotFreqTime. That wait drops by spotFreqDecreaseTime per
			// target, so 2.1 already becomes 2.0 at the first target.
			while (!gameFinished)
			{
				ShowAnimal();
				yield return new WaitForSeconds(spotFreqTime);
			}
		}

		void Next()
		{
			if (currentLevel < iterations)
			{
				Animal a;
				int i = 0;
				// Makes up to 100 random draws, trying to avoid an already captured animal. If all
				// of them fail, the loop below takes the first uncaptured animal in list order. If
				// every animal is captured, the last draw stays.
				do
				{
					a = animals[Random.Range(0, animals.Count)];
					i++;
				} while (animalsCaptured.Contains(a) && i < 100);

				if(animalsCaptured.Contains(a)) {
					bool check = false;
					for(int j = 0 ; j < animals.Count && !check ; j++)
						if(!animalsCaptured.Contains(animals[j])) {
							a = animals[j];
							check = true;
						}
				}

				targetImage.sprite = a.foto;

				currentTarget = a;

				spotFreqTime -= spotFreqDecreaseTime;
				spotStartTime -= spotStartDecreaseTime;
			}
			else
			{
				StopCoroutine(routine);
				End();
			}
		}

		void ShowAnimal()
		{
			List<Spot> notUsedSpotsInThisIteration = new List<Spot>();
			for (int i = 0; i < spots.Count; i++)
			{
				if (!spots[i].shown) 
					notUsedSpotsInThisIteration.Add(spots[i]);
			}

			// If every spot is still occupied, this tick shows nothing.
			if (notUsedSpotsInThisIteration.Count == 0) return;

			Spot spotSelected = notUsedSpotsInThisIteration[Random.Range(0, notUsedSpotsInThisIteration.Count)];

			// wrongAnimals counts shows since the target last appeared. A random pick that happens
			// to be the target resets it, and at maxWrongAnimals the target is forced. With a
			// limit of 7, at most seven shows pass without the target.
			if (wrongAnimals < maxWrongAnimals)
			{
				int r = Random.Range(0, animals.Count);
				spotSelected.ShowAnimal(animals[r], spotStartTime);
				wrongAnimals++;

				if (animals[r] == currentTarget) 
					wrongAnimals = 0;
			}
			else
			{
				spotSelected.ShowAnimal(currentTarget, spotStartTime);
				wrongAnimals = 0;
			}
		}

		public void ClickAnimal(Animal animal)
		{
			// Only correct clicks react. AddFoto must run first because it advances currentLevel,
			// which Next compares with iterations.
			if (animal == currentTarget)
			{
				AddFoto(animal);
				Wallet.instance.StarsExplosion(42, Camera.main.ScreenToWorldPoint(Input.mousePosition));
				Next();
				Answer(true);
			}
		}

		void AddFoto(Animal animal) {
			fotosFoto[currentLevel].SetPicture(animal.foto);
			animalsCaptured.Add(animal);
			currentLevel++;
		}
	}
}
