/*
 * Runs the coloring game. It fills a queue of drawing prefabs, shuffled unless debug is set, and
 * Next instantiates them one at a time under itemParent. The Draw component on each spawned
 * drawing calls back through the static Draw.controller: SetColors when it starts, AreaPainted on
 * each painted region, and Next with its own object when every region is done. Next then animates
 * that drawing out, destroys it and loads the following one, or calls End once iterations or the
 * queue run out. A tutorial hand is shown until the first area is painted.
 */
using System.Collections;
using System.Collections.Generic;
using EvraTro;
using UnityEngine;
using UnityEngine.UI;

namespace Areas
{
    public class Controller : Level
    {
        public AudioClip areaSound;
        public bool debug;
        public int iterations = 3;
        public float durationAnimation = 1f;

        public GameObject[] items;
        public List<GameObject> leftItems;
        public string outAnimation = "out";
        public string inAnimation = "in";
        [Header("References")]
        public Hand hand;
        public ProgressBar progressBar;

        public GameObject[] colorsButtons;
        public Text[] textButtons;
        [Range(0,1)]
        public float whiteColorTextThreshold = 0.3f;
        public Image[] colorsAreas;
        public GameObject[] colorsSelection;
        
        [Space]
        public Animator areaAnimator;
        public Transform itemParent;

        [Space]
        public Draw currentDraw;

        private void Awake()
        {
            // Set in Awake so it is ready before any Draw's Start calls controller.SetColors.
            Draw.controller = this;
        }

        protected override void Start2() {
            leftItems = new List<GameObject>();
            // In debug every item plays once in inspector order, because iterations is raised to
            // items.Length.
            if (debug)
            {
                iterations = items.Length;
                foreach (var t in items)
                {
                    leftItems.Add(t);
                }
            }
            else
            {
                var shuffleIndexes = Utils.ShuffledIndexArray(items.Length);
                foreach (var index in shuffleIndexes)
                {
                    leftItems.Add(items[index]);
                }
            }

            Next(null);
            print(currentDraw);
            hand.gameObject.SetActive(false);
            // The hand waits durationAnimation seconds for the intro, then travels from the first
            // color button to the button of the drawing's first paintable area with colorId 0.
            StartCoroutine(Utils.ActionRoutine(durationAnimation, () =>
            {
                // A player who painted an area during the intro has already destroyed the hand.
                if (hand == null)
                    return;
                hand.gameObject.SetActive(true);
                hand.ClickTravelClick(colorsButtons[0].transform.position, currentDraw.GetFirstAreaPos());
            }));
        }

        protected override void Restart2()
        {
            // A restart always reshuffles and starts again at zero progress.
            var shuffleIndexes = Utils.ShuffledIndexArray(items.Length);
            leftItems.Clear();
            foreach (var index in shuffleIndexes)
            {
                leftItems.Add(items[index]);
            }

            currentLevel = 0;
            Next(null);
        }

        /// <summary>
        /// Receives null for the first load and the finished drawing's object afterwards.
        /// currentLevel counts drawings already loaded, and the bar is set before it is
        /// incremented. With iterations 3, the calls show 0, 1/3 and 2/3 while loading three
        /// drawings. The fourth call, after the third drawing is done, takes the else branch.
        /// </summary>
        public void Next(GameObject draw)
        {
            if (currentLevel < iterations && leftItems.Count > 0)
            {
                progressBar.SetAmount((float) currentLevel / iterations);
                if (draw == null)
                    In();
                else
                {
                    Answer(true);
                    ManagerSound.PlayEffect(currentDraw.sound);
                    StartCoroutine(OutRoutine(draw, In));
                }

                currentLevel++;
            }
            else
            {
                // When the iterations or the items run out, the last drawing is answered, animated
                // out and End runs.
                if (draw != null)
                {
                    Answer(true);
                    ManagerSound.PlayEffect(currentDraw.sound);
                }
                StartCoroutine(OutRoutine(draw, End));
            }
        }

        /// <summary>
        /// Leaves two seconds for the success feedback, plays the out animation, and waits for it
        /// to finish before destroying the drawing and loading the next one or ending.
        /// </summary>
        IEnumerator OutRoutine(GameObject draw, System.Action endCallback)
        {
            yield return new WaitForSeconds(2);
            areaAnimator.Play(outAnimation);
            yield return new WaitForSeconds(durationAnimation);
            Destroy(draw);
            endCallback();
        }

        /// <summary>
        /// Always takes the queue's front element, so the caller must ensure leftItems is not
        /// empty.
        /// </summary>
        private void In() {
        
            LoadDraw(leftItems[0]);
            leftItems.RemoveAt(0);
            areaAnimator.Play(inAnimation);
        }

        private void LoadDraw(GameObject drawing) {
            currentDraw = Instantiate(drawing, itemParent).GetComponent<Draw>();
            areaAnimator.Play(inAnimation);
        }

        public void AreaPainted()
        {
            ManagerSound.PlayEffect(areaSound);
            if (hand != null)
                Destroy(hand.gameObject);
            
        }

        /// <summary>
        /// Shows one button per color and hides the remaining buttons. colorsAreas, textButtons and
        /// colorsButtons must have at least colors.Length entries.
        /// </summary>
        public void SetColors(Color[] colors)
        {
            foreach(var c in colorsSelection)
                c.SetActive(false);
            // -1 marks that no color is selected, so SelectColor knows there is no previous
            // highlight to hide.
            Draw.instance.selectedColor = -1;
            int i = 0;
            for (; i < colors.Length; i++)
            {
                var color = colors[i];
                colorsAreas[i].color = color;
                // A rough brightness that picks the label color. For example, (0.2, 0.1, 0.3)
                // gives 0.198, which is below the default 0.3, so the text is white.
                var mean = (color.r + color.g + color.b) * 0.33f;
                textButtons[i].color = mean < whiteColorTextThreshold ? Color.white : Color.black;
                colorsButtons[i].SetActive(true);
            }
            for (; i < colorsButtons.Length; i++)
                colorsButtons[i].SetActive(false);
        }

        public void SelectColor(int i)
        {
            // Indexes outside the current drawing's palette are ignored.
            if(i < 0 || i >= Draw.instance.colors.Length)
                return;
            if(Draw.instance.selectedColor != -1)
                colorsSelection[Draw.instance.selectedColor].SetActive(false);
            Draw.instance.selectedColor = i;
            colorsSelection[i].SetActive(true);
        }
    }
}
