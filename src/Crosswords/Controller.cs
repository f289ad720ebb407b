/*
 * Runs a word-search round on a square grid of symbol cells. Start2 caches every Grid child by row
 * and column, then nextLevel fills a centered l×l block with random symbols and picks a three-cell
 * line whose symbols form the solution shown in solutionLayout. Cells forward pointer down, enter
 * and up to firstGrid, midGrid and lastGrid. These calls share the start and end indices and the
 * activeGrids list to highlight a straight line while dragging. On release the line is checked
 * against the solution in order. A correct line adds score and calls nextLevel, which may enlarge
 * the grid according to levelGridSize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using EvraTro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Crosswords
{
    public class Controller : Level
    {
        [Header("Grid")] public Transform gridParent;
        /// <summary>
        /// Indexed [row, column] in hierarchy order, matching each cell's i and j.
        /// </summary>
        private Grid[,] gridScripts;
        private int rows, cols;
        public bool diagonal;
        public static float MarkTime;

        [Header("Word")] public Transform cloud;
        public Transform solutionLayout;
        private GameObject[] solutionObjects;
        private Image[] solutionImages;

        [Header("Progress Bar")] public ProgressBar progressBar;
        private int iterations;

        [Header("Hand")] public Hand hand;
        public bool handActive;

        [Header("Visuals")] public Sprite normalGridItem;
        public Sprite highlightedGridItem;
        
        [Spine.Unity.SpineAnimation] public string idleAnimation;
        [Spine.Unity.SpineAnimation] public string jumpAnimation;

        public SkeletonGraphic skelWilson;

        public Sprite[] gridImage;
        //x: correct answers needed to reach the level, y: grid size at the level (for example 2 means 2x2 grid)
        public Vector2[] levelGridSize;
        private int correctAnswers;
        public int pointsLevel;
        public int pointsWord;

        /// <summary>
        /// Start and end cells of the current drag. Direction derives the line between them.
        /// </summary>
        private int startI;
        private int startJ;
        private int endI;
        private int endJ;
        private bool _drawing;

        /// <summary>
        /// Symbol ids of the target line in the order the player must drag them.
        /// </summary>
        private System.Collections.Generic.List<int> solution = new System.Collections.Generic.List<int>();
        private System.Collections.Generic.List<Grid> activeGrids = new System.Collections.Generic.List<Grid>();
        
        [Header("Transition")]
        public float transStartWait = 0.3f;
        public float transDuration = 0.7f;
        public AnimationCurve transCurve = AnimationCurve.Linear(0, 1, 1, 1);
        public bool reverse = true;
        public bool vertical = true;
        public float markTime = 0.2f;
        /// <summary>
        /// Static copies of the inspector values, assigned in Start2 so that Grid coroutines can
        /// read them without a reference.
        /// </summary>
        public static float TransDuration;
        public static CustomYieldInstruction TransStartWaitYield;
        public static AnimationCurve TransCurve;

        protected override void Start2()
        {
            Grid.cc = this;
            iterations = lifes;
            MarkTime = markTime;
            skelWilson.AnimationState.SetAnimation(0,idleAnimation,true);
            correctAnswers = 0;
            handActive = true;
            TransDuration = transDuration;
            TransCurve = transCurve;
            // A single instance is created here and reused by every Grid's fade coroutines.
            TransStartWaitYield = new WaitForSecondsRealtime(transStartWait * 0.5f);

            // Rows are children of gridParent and cells are children of each row, so every row
            // must have as many cells as row 0.
            rows = gridParent.childCount;
            cols = gridParent.GetChild(0).childCount;
            gridScripts = new Grid[rows, cols];

            for (int i = 0; i < rows; i++)
            {
                Transform row = gridParent.GetChild(i);
                for (int j = 0; j < cols; j++)
                {
                    gridScripts[i, j] = row.GetChild(j).GetComponent<Grid>();
                    gridScripts[i, j].init(i, j);
                }
            }

            solutionObjects = new GameObject[solutionLayout.childCount];
            solutionImages = new Image[solutionLayout.childCount];

            for (int i = 0; i < solutionLayout.childCount; i++)
            {
                solutionObjects[i] = solutionLayout.GetChild(i).gameObject;
                solutionImages[i] = solutionObjects[i].GetComponent<Image>();
            }

            nextLevel();
        }

        protected override void Restart2()
        {
            ManagerScenes.LoadScene("Crosswords");
        }

        protected override void End2()
        {
            progressBar.SetAmount(1);
        }

        private void nextLevel()
        {
            // The level rises when correctAnswers exceeds the next entry's x. For example, if the
            // next x is 3, the fourth correct word moves up and adds pointsLevel.
            if (currentLevel < levelGridSize.Length -1 && correctAnswers > (int) levelGridSize[currentLevel + 1].x)
            {
                currentLevel++;
                AddScore(pointsLevel);
            }

            int[] gridImages = new int[gridImage.Length];
            int l = (int) levelGridSize[currentLevel].y;
            // Each symbol may be placed while its count is at most maxGrid, so it can appear up to
            // maxGrid plus one times. With l = 3, maxGrid is 3, so a symbol appears at most four
            // times.
            int maxGrid = (l * l) / 3;
            // Offset that centers the active block. With 5 rows and l = 3, o is 1, so cells 1 to 3
            // in each axis are filled and the rest are blanked with id -1.
            int o = (rows - l) / 2;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (j < o || j >= l + o || i < o || i >= l + o)
                    {
                        gridScripts[i, j].setImage(-1, null);
                        continue;
                    }

                    int random = UnityEngine.Random.Range(0, gridImages.Length);
                    while (gridImages[random] > maxGrid)
                    {
                        random = UnityEngine.Random.Range(0, gridImages.Length);
                    }

                    gridScripts[i, j].setImage(random, gridImage[random]);
                    gridImages[random]++;
                }
            }

            solution.Clear();
            // When reverse is on, half the rounds list the solution back to front, so the player
            // must drag the line from its other end.
            bool inverse = reverse && UnityEngine.Random.Range(0, 2) == 0;
            int rowStart = UnityEngine.Random.Range(o, l + o);
            int dirLength = 3;
            int mOffset = 0;
            int i1, j1, i2, j2;
            // The diagonal is used only when the random row is the block's first one, and it
            // always runs from the block's top-left corner along the main diagonal.
            if (diagonal && rowStart == o)
            {
                i1 = j1 = o;
                i2 = j2 = dirLength + o - 1;
                for (int i = o; i < dirLength + o; i++)
                {
                    int id = gridScripts[i, i].id;
                    if (inverse)
                        solution.Insert(0, id);
                    else
                        solution.Add(id);
                }
            }
            else if (!vertical || UnityEngine.Random.Range(0, 2) == 0)
            {
                i1 = i2 = rowStart;
                j1 = o;
                j2 = dirLength + o - 1;
                for (int i = o; i < dirLength + o; i++)
                {
                    int id = gridScripts[rowStart, i+mOffset].id;
                    if (inverse) solution.Insert(0, id);
                    else solution.Add(id);
                }
            }
            else
            {
                j1 = j2 = rowStart;
                i1 = o;
                i2 = dirLength + o - 1;
                for (int i = o; i < dirLength + o; i++)
                {
                    int id = gridScripts[i+mOffset, rowStart].id;
                    if (inverse) solution.Insert(0, id);
                    else solution.Add(id);
                }
            }

            // The hand demonstrates a drag from the first to the last cell of the chosen line.
            if(handActive)
                StartCoroutine(HandRoutine(i1, j1, i2, j2));

            // Slots beyond the solution length are hidden. Each shown slot displays the sprite of
            // its solution id.
            for (int i = 0; i < solutionObjects.Length; i++)
            {
                bool active = i < solution.Count;

                if (active)
                {
                    //per aggiungere immagine che rappresenta il grafema
                    solutionImages[i].sprite = gridImage[solution[i]];
                }

                solutionObjects[i].SetActive(active);
            }
        }

        IEnumerator HandRoutine(int i1, int j1, int i2, int j2)
        {
            hand.gameObject.SetActive(false);
            yield return new WaitForSeconds(1);
            hand.gameObject.SetActive(true);
            hand.HoldAndTravel(gridScripts[i1, j1].transform.position, gridScripts[i2, j2].transform.position);
        }

        public void firstGrid(Grid gc)
        {
            if(gameFinished)
                return;
            startI = gc.i;
            startJ = gc.j;
            endI = gc.i;
            endJ = gc.j;
            _drawing= true;
            activeGrids.Add(gc);
            gc.Mark();
        }

        public void midGrid(Grid gc)
        {
            if(gameFinished)
                return;
            if (!_drawing)
                return;

            endI = gc.i;
            endJ = gc.j;

            // Dragging back onto an already highlighted cell trims the line back to it. With [A,
            // B, C, D] and re-entering B, the count minus the index plus one is 2, so D and C are
            // cleared.
            if (activeGrids.Contains(gc))
            {
                for(int i = activeGrids.Count - (activeGrids.IndexOf(gc)+1); i > 0; i--)
                {
                    activeGrids[activeGrids.Count - 1].Clear();
                    activeGrids.RemoveAt(activeGrids.Count - 1);
                }
                return;
            }

            bool continues = activeGrids.Count >= 2;
            if (continues)
            {
                //check if the new grid keeps the direction of the last two
                Grid last = activeGrids[activeGrids.Count - 1];
                int di = gc.i - last.i;
                int dj = gc.j - last.j;
                continues = activeGrids[activeGrids.Count - 2].i == last.i - di &&
                            activeGrids[activeGrids.Count - 2].j == last.j - dj;
            }

            // The cell is appended only when it lies one step beyond the last cell in the same
            // direction as the previous step.
            if (continues)
            {
                activeGrids.Add(gc);
                gc.Mark();
            }
            else
            {
                // Otherwise the highlight is rebuilt as a straight line from the start cell toward
                // this cell. If the cell is not in line with the start, the length is 0 and only
                // the start cell stays marked.
                Direction(out int i, out int j, out int length);

                ClearMiddleActiveGrids();

                for (var l = 1; l <= length; l++)
                {
                    Grid grid = gridScripts[startI + l * i, startJ + l * j];
                    grid.Mark();
                    activeGrids.Add(grid);
                }
            }
        }


        public void lastGrid()
        {
            if(gameFinished)
                return;
            if (!_drawing)
                return;
            
            // Highlights are removed whatever the result, and the check below uses only the start
            // and end indices.
            ClearAllActiveGrids();

            _drawing = false;

            Direction(out int i, out int j, out int length);

            // The dragged line must cover exactly as many cells as the solution, starting from
            // startI and startJ.
            if (length + 1 != solution.Count)
            {
                Answer(false);
                return;
            }

            // Compares cell by cell from the start cell, so a matching line dragged in the
            // opposite direction fails.
            for (var l = 0; l <= length; l++)
            {
                int id = gridScripts[startI+l*i, startJ+l*j].id;
                if (id != solution[l])
                {
                    Answer(false);
                    return;
                }
            }

            correctAnswers++;

            // The first correct word hides the hand, but nextLevel below restarts HandRoutine
            // while handActive is still true, so it shows again on the new grid. The second word
            // disables and destroys it.
            if (correctAnswers == 1)
            {
                hand.gameObject.SetActive(false);
            } else if (correctAnswers == 2)
            {
                handActive = false;
                Destroy(hand.gameObject);
            }

            AddScore(pointsWord);
            progressBar.SetAmount((float) correctAnswers / iterations);
            skelWilson.AnimationState.SetAnimation(0,jumpAnimation,false);
            skelWilson.AnimationState.AddAnimation(0,idleAnimation,true,1.5f);
            // Uses the second solution slot as the anchor for the score popup, so solutionLayout
            // needs at least two children.
            var showPoints = Utils.UI2world(solutionImages[1].rectTransform);
            Wallet.instance.ScorePoints(showPoints, pointsWord,0);
            Wallet.instance.StarsExplosion(42, Camera.main.ScreenToWorldPoint(Input.mousePosition));
            Hit();
            nextLevel();
        }

        /// <summary>
        /// Gives the unit step in i and j and the number of steps from the start cell to the end
        /// cell. For example, (1,1) to (3,3) gives i = 1, j = 1 and length 2, and (2,3) to (2,1)
        /// gives j = -1 and length 2. Cells that are not on a row, column or 45-degree diagonal
        /// give 0, 0, 0. A single cell gives length 0 with j = -1.
        /// </summary>
        void Direction(out int i, out int j, out int length)
        {
            i = j = length = 0;
            if (startI == endI)
            {
                i = 0;
                length = endJ - startJ;
                j = length > 0 ? 1 : -1;
            }
            else if (startJ == endJ)
            {
                j = 0;
                length = endI - startI;
                i = length > 0 ? 1 : -1;
            }
            else if (Mathf.Abs(endI - startI) == Mathf.Abs(endJ - startJ))
            {
                i = (endI - startI);
                i = Mathf.Abs(i)/i;

                j = (endJ - startJ);
                j = Mathf.Abs(j)/j;

                length = (endJ - startJ);
            }

            length = Mathf.Abs(length);
        }

        /// <summary>
        /// Keeps the start cell at index 0 highlighted and clears the rest. It relies on
        /// activeGrids holding at least that cell.
        /// </summary>
        void ClearMiddleActiveGrids()
        {
            for (int i = 1; i < activeGrids.Count; i++)
            {
                activeGrids[i].Clear();
            }

            Grid parent = activeGrids[0];
            activeGrids.Clear();
            activeGrids.Add(parent);
        }

        void ClearAllActiveGrids()
        {
            for (int i = 0; i < activeGrids.Count; i++)
            {
                activeGrids[i].Clear();
            }

            activeGrids.Clear();
        }
    }
}
