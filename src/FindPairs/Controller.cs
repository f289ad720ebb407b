/*
 * Runs the memory game over a sequence of levels, each dealing levels[n] cards in image pairs.
 * Start2 shuffles the images and starts NextLevel. NextLevel deals with CreateCards, eases the
 * camera, updates the bar and increments currentLevel, so during play currentLevel is one past the
 * level being played. Each Card reports its reveal to FlipCard, which keeps the first card of a
 * try and, on the second, scores a match or turns both back after a delay. Clearing a level calls
 * NextLevel again, and after the last level the game ends and End2 zooms the camera out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FindPairs
{
    public class Controller : Level
    {
        [Serializable]
        public class CameraValues
        {
            public float size;
            public Vector3 position;
        }

        [Space]
        public AudioClip cardFlipSound;

        [Space]
        public ProgressBar bar;
        public Hand hand;

        [Space]
        public int[] levels;
        /// <summary>
        /// May be shorter than levels; levels past its end leave the camera where it is.
        /// </summary>
        public CameraValues[] cameraValues;

        //Imagenes del juego
        public Sprite[] images;

        //Cartas del juego
        public GameObject[] cards;

        //Contador de pares encontrados
        private int pairsFound = 0;
        public int pointsPair;
        public int pointsLevel;

        public float waitTimeOnError;

        /// <summary>
        /// Image id of the first card of the current try, or -1 when no card is waiting; lastPos is
        /// its index in cards.
        /// </summary>
        private int lastFliped = -1;

        private int lastPos = -1;

        [Header("Camera")]
        public float zoomOutTime;
        public CameraValues finalCameraValues;
        public float finalZoomOutTime;

        protected override void Start2()
        {
            //Ordeno las imagenes:
            EvraTro.Utils.ShuffleArray(images);

            //Inicio el juego
            StartCoroutine(NextLevel());
        }

        protected override void Restart2()
        {
            ManagerScenes.LoadScene("FindPairs");
        }

        IEnumerator NextLevel()
        {
            // The first level deals at once; later levels leave the final match on view for a
            // second.
            if(currentLevel != 0)
            {
                yield return new WaitForSeconds(1f);
            }
            // Example with levels {4, 6}: calls deal 4 cards, then 6, and the third call finds
            // currentLevel == 2 and ends the game.
            if (currentLevel == levels.Length)
            {
                bar.SetAmount(1);
                End();
            }
            else
            {
                //Creamos las cartas para el nuevo nivel
                CreateCards(levels[currentLevel]);
                if(currentLevel < cameraValues.Length)
                {
                    StartCoroutine(CameraZoomOut(zoomOutTime, cameraValues[currentLevel]));
                }

                yield return null;
                // Progress is the fraction of levels done, whatever the number of camera values.
                bar.SetAmount((float)currentLevel / levels.Length);
                // Incremented after dealing, so FlipCard reads the active level as
                // levels[currentLevel - 1].
                currentLevel++;
            }
        }

        void CreateCards(int n)
        {
            //Creo un array temporal para manipular
            List<int> tempArray = new List<int>();
            //Activo las cartas
            for (int i = 0; i < cards.Length && i < n; i++)
            {
                // Indices of the dealt cards; pairs are drawn from this list until it is empty.
                tempArray.Add(i);
                cards[i].SetActive(true);
            }

            //Escondo el resto de cartas inactivas:
            for (int i = n; i < cards.Length; i++)
            {
                // Hide also blocks the card, so it cannot be clicked if it is shown again before
                // being dealt.
                cards[i].GetComponent<Card>().Hide();
                cards[i].SetActive(false);
            }

            //Recorro las posiciones del mazo para cambiar el contenido
            int indexImg = 0;
            int lastMatch1 = 0;
            int lastMatch2 = 1;

            // Each pass gives one image to two randomly chosen remaining positions; an odd count
            // would leave the second draw with an empty list.
            while (tempArray.Count != 0)
            {
                //Imagen para piezas hermanas
                Sprite img = images[indexImg];

                //Obtengo un numero aleatorio y lo seteo en las cartas
                int rdm = UnityEngine.Random.Range(0, tempArray.Count);
                cards[tempArray[rdm]].GetComponent<Card>().SetImage(indexImg, tempArray[rdm], img, this);
                // lastMatch1 and lastMatch2 end up holding the last pair dealt, which the
                // first-level hint points at.
                lastMatch1 = tempArray[rdm];
                tempArray.RemoveAt(rdm);

                //Obtengo el numero aleatorio y lo seteo en la carta 2
                rdm = UnityEngine.Random.Range(0, tempArray.Count);
                cards[tempArray[rdm]].GetComponent<Card>().SetImage(indexImg, tempArray[rdm], img, this);

                lastMatch2 = tempArray[rdm];
                tempArray.RemoveAt(rdm);

                // Itero el contenido de la nueva carta
                indexImg++;
                // The image index wraps, so a level with more pairs than images reuses images;
                // FlipCard compares ids, so any two cards with the same image match.
                indexImg %= images.Length;
            }

            if(currentLevel == 0)
            {
                hand.gameObject.SetActive(false);
                StartCoroutine(EvraTro.Utils.ActionRoutine(2, () => {
                    // The first match destroys hand, and a destroyed Unity object compares equal
                    // to null, so the hint is skipped if the player matched a pair before the
                    // callback ran.
                    if (hand != null)
                    {
                        hand.gameObject.SetActive(true);
                        // ClickTravelClick is given screen points, so the card world positions are
                        // converted first.
                        Vector3 card1 = Camera.main.WorldToScreenPoint(cards[lastMatch1].transform.position);
                        Vector3 card2 = Camera.main.WorldToScreenPoint(cards[lastMatch2].transform.position);
                        hand.ClickTravelClick(card1, card2);
                    }
                }));
            }
        }

        public void FlipCard(int id, int pos)
        {
            if (gameFinished)
            {
                return;
            }
            //Miramos si hay alguna seleccionada
            if (lastFliped == -1)
            {
                lastFliped = id;
                lastPos = pos;
            }
            else
            {
                //Si me coincide el id, lo muestro como correcto:
                if (lastFliped == id)
                {
                    if (hand != null)
                    {
                        Destroy(hand.gameObject);
                    }

                    //Efecto de correcto
                    cards[pos].GetComponent<Card>().Action();
                    cards[lastPos].GetComponent<Card>().Action();
                    // The wallet is given pointsPair at each card's position, while AddScore below
                    // adds pointsPair once per pair.
                    Wallet.instance.ScorePoints(cards[pos].transform.position, pointsPair);
                    Wallet.instance.ScorePoints(cards[lastPos].transform.position, pointsPair);

                    pairsFound++;
                    
                    // Example: on a 6-card level the third pair clears it, and the level bonus is
                    // added together with that pair's points.
                    if (pairsFound * 2 == levels[currentLevel - 1])
                    {
                        StartCoroutine(NextLevel());
                        AddScore(pointsLevel + pointsPair);
                        pairsFound = 0;
                    }
                    else
                    {
                        AddScore(pointsPair);
                    }
                }
                else
                {
                    // A mismatch raises OnAnswerWrong but costs no life.
                    Answer(false);
                    StartCoroutine(TurnBackOnError(lastPos, pos));
                }

                // Cleared after both outcomes, so the next reveal starts a new try.
                lastFliped = -1;
                lastPos = -1;
            }
        }

        IEnumerator TurnBackOnError(int card1, int card2)
        {
            // Both cards stay face up for waitTimeOnError and ignore clicks meanwhile, since they
            // are not hidden.
            yield return new WaitForSeconds(waitTimeOnError);
            cards[card1].GetComponent<Card>().startFlipBack();
            cards[card2].GetComponent<Card>().startFlipBack();
        }

        protected override void End2()
        {
            StartCoroutine(CameraZoomOut(finalZoomOutTime, finalCameraValues));
        }

        /// <summary>
        /// Eases from the camera's current size and position; the last frame reaches the target.
        /// </summary>
        IEnumerator CameraZoomOut(float time, CameraValues value, Action a = null)
        {
            // With time zero or less the loop never runs and the camera does not move.
            float timer = 0;
            Camera cam = Camera.main;
            Transform pos = cam.transform;
            float _size = cam.orthographicSize;
            Vector3 _position = cam.transform.position;
            while(timer < time)
            {
                yield return null;
                timer += Time.deltaTime;
                cam.orthographicSize = Mathf.Lerp(_size, value.size, timer / time);
                pos.position = Vector3.Lerp(_position, value.position, timer / time);
            }

            if(a != null)
            {
                a();
            }
        }
    }
}
