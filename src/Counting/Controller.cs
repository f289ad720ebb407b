/*
 * Runs the counting game, where each train carries a random number of passengers and the player
 * taps the button showing that number. Start2 caches the train's start position and its waits,
 * then calls NextTrain. NextTrain sets up a round and starts TrainMovement, which drives the train
 * across, waits for an answer and calls NextTrain again while lifes remain. Answer locks input
 * until the next round and sets speedup so the train leaves at double speed. Each correct answer
 * goes through Hit, so the game ends after as many correct answers as the starting lifes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Counting
{
    public class Controller : Level
    {
        public ProgressBar progressBar;
        public Hand hand;

        [Header("Configure Game")]
        public int maxCount;
        public Sprite[] numberSprites;
        public Image[] answerFields;
        public Sprite[] peopleSprites;
        public SpriteRenderer[] windowFields;
        public float trainSpeed;
        public float trainWaitTime;
        public float waitTimeBetweenTrains;
        public Transform raceTrain;
        public Button[] answerButtons;
        public int correctAnswerPoints;
        public AudioClip trainSound;

        /// <summary>
        /// iterations holds the starting lifes as a float so current/iterations does not truncate;
        /// with 5 lifes, 2 correct answers give a bar of 0.4.
        /// </summary>
        float iterations, current;

        private int answer = -1;
        private Vector3 trainStartPosition;
        private int[] answers;
        private bool answerBlocked;
        private Coroutine trainMovementCR;
        /// <summary>
        /// Set once the player answers; TrainMovement's normal-speed exit leg stops at its next
        /// frame and the rest runs at double speed.
        /// </summary>
        private bool speedup;

        private WaitForSeconds waitBetweenTrains;
        private WaitForSeconds trainWait;
        
        protected override void Start2()
        {
            answers = new int[answerFields.Length];

            trainStartPosition = raceTrain.position;

            waitBetweenTrains = new WaitForSeconds(waitTimeBetweenTrains);
            trainWait = new WaitForSeconds(trainWaitTime);

            // Hit is called on each correct answer, so the starting lifes count is also the number
            // of correct answers needed to finish.
            iterations = lifes;
            current = 0;

            Canvas.ForceUpdateCanvases();
            NextTrain();
        }

        protected override void Restart2()
        {
            print("__ Restart2 stub! __");
            ManagerScenes.LoadScene("Counting");
        }

        protected override void End2()
        {
            ManagerSound.StopType(ManagerSound.SoundType.EFFECT);
        }

        private void NextTrain()
        {
            speedup = false;
            // NextTrain is called from inside TrainMovement, so the running coroutine is stopped
            // before trainMovementCR is replaced by a new one.
            if (trainMovementCR != null)
            {
                StopCoroutine(trainMovementCR);
            }

            raceTrain.position = trainStartPosition;

            SetInteractableAnswers(true);
            answerBlocked = false;

            // The int Random.Range excludes its upper bound, so answer is 1..maxCount;
            // numberSprites is indexed by value and needs maxCount + 1 entries.
            answer = UnityEngine.Random.Range(1, maxCount + 1);
            answers[0] = answer;
            for (int i = 1; i < answerFields.Length; i++)
            {
                int ran = -1;
                // Each wrong option differs from the answer and from the option before it, so
                // three fields always show three numbers, while with four the last may repeat the
                // second; maxCount must be at least 2 for a different value to exist.
                do
                {
                    ran = UnityEngine.Random.Range(1, maxCount + 1);
                } while (ran == answers[i - 1] || ran == answer);
                answers[i] = ran;
            }

            // The correct value starts in answers[0], so the shuffle is what moves it to a random
            // field.
            EvraTro.Utils.ShuffleArray(answers);

            for (int i = 0; i < answerFields.Length; i++)
            {
                answerFields[i].sprite = numberSprites[answers[i]];
            }

            // People
            EvraTro.Utils.ShuffleArray(windowFields);
            EvraTro.Utils.ShuffleArray(peopleSprites);
            // Shuffling both arrays and filling the first answer windows gives that many
            // passengers in random seats with random looks; for answer 3, three windows get
            // sprites and the rest are cleared. Both arrays need at least maxCount entries.
            for (int i = 0; i < answer; i++)
            {
                windowFields[i].sprite = peopleSprites[i];
            }
            for (int i = answer; i < windowFields.Length; i++)
            {
                windowFields[i].sprite = null;
            }

            trainMovementCR = StartCoroutine(TrainMovement());

            // hand is destroyed and nulled on the first answer, so the hint only shows on the
            // first train.
            if (hand != null)
            {
                placeHand();
            }
        }
        
        void placeHand()
        {
            // Every wrong option differs from answer, so exactly one field matches and the hand
            // lands on it.
            for (int i = 0; i < answers.Length; i++)
            {
                if (answers[i] == answer)
                {
                    hand.transform.position = answerFields[i].transform.position;
                    print(answerFields[i].transform.position);
                    print(hand.transform.position);
                    print("--");
                }
            }

            hand.ClickStatic();
        }

        public void Answer(int i)
        {
            // The lock holds from the first tap until NextTrain, so each train takes one answer.
            if (answerBlocked)
            {
                return;
            }

            SetInteractableAnswers(false);

            answerBlocked = true;
            if (hand != null)
            {
                Destroy(hand.gameObject);
                hand = null;
            }

            if (answers[i] == answer)
            {
                CorrectAnswer(i);
            }
            else
            {
                WrongAnswer();
            }

            speedup = true;
        }

        void CorrectAnswer(int i)
        {
            Debug.Log("Correct answer!");
            Vector3 pos = EvraTro.Utils.UI2world(answerFields[i].rectTransform);
            Wallet.instance.ScorePoints(pos, correctAnswerPoints);
            AddScore(correctAnswerPoints);

            Answer(true);

            // Hit decrements lifes and calls End at zero; TrainMovement then sees no lifes left
            // and starts no further train.
            Hit();

            current += 1;
            // Example: with 4 starting lifes, the third correct answer sets the bar to 0.75.
            progressBar.SetAmount(current/iterations);
        }

        void WrongAnswer()
        {
            Debug.Log("Wrong answer!");
            Answer(false);
        }

        private IEnumerator TrainMovement()
        {
            ManagerSound.PlayEffect(trainSound);
            // The first leg runs from the start position to x = 0 at normal speed; speedup is not
            // checked here.
            while (raceTrain.position.x < 0f)
            {
                raceTrain.position += trainSpeed * Time.deltaTime * Vector3.right;
                yield return null;
            }

            yield return trainWait;
            // The exit target is the start position mirrored across x = 0, e.g. a start at x = -12
            // leaves at x = 12.
            while (raceTrain.position.x < -trainStartPosition.x && !speedup)
            {
                raceTrain.position += trainSpeed * Time.deltaTime * Vector3.right;
                yield return null;
            }

            while (raceTrain.position.x < -trainStartPosition.x)
            {
                raceTrain.position += 2f * trainSpeed * Time.deltaTime * Vector3.right;
                yield return null;
            }

            // If the player has not answered by the time the train is out, the next round waits
            // for an answer.
            while (!answerBlocked)
            {
                yield return null;
            }

            // After the pause a new train comes only while lifes remain.
            yield return waitBetweenTrains;
            if (lifes > 0)
            {
                NextTrain();
            }
        }

        void SetInteractableAnswers(bool interactable)
        {
            foreach (var button in answerButtons)
            {
                button.interactable = interactable;
            }
        }
    }
}
