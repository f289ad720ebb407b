/*
 * Runs a drag-and-drop jigsaw. In the menu the player picks an image and a difficulty, then Play
 * creates the puzzle prefab for that difficulty, and pieces are dragged from a scrolling list onto
 * slots. Awake gives itself to the static controller fields of the other puzzle classes, which
 * call back into it. While a piece is held, Update moves the shared dragging holder after the
 * pointer and drops the piece when the mouse button is released. A drop is correct only when the
 * pointer is over the slot with the piece's own id, and once no pieces remain the finish screen
 * plays and the menu comes back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvraTro;
using UnityEngine.SceneManagement;


namespace Puzzle{
public class Controller : MonoBehaviour {
    [HideInInspector]public Puzzle puzzle;
    public GameObject menuObject;
    [SerializeField] Sprite[] puzzleImages;
    public Sprite puzzleImage;
    public Sprite[] outlineSprites;
    public Image dificultyImage;
    public GameObject[] puzzlePrefabs;
    public Image[] imageMenuImages;
    public AudioClip uiSelectionAudio;
    public GameObject finishScreen;
    public GameObject confetis;
    public float finishScreenTime;
    public AudioClip instructions;
    DraggingPiece draggingPiece;

    /// <summary>
    /// -1 means no piece. PieceDetection resets lastPieceOver to -1 when the pointer leaves a slot,
    /// so a drop outside every slot never matches a piece id.
    /// </summary>
    int pieceDragging = -1;
    int lastPieceOver = -1;
    bool isDragging;
    /// <summary>
    /// Offset of the held piece from the holder's origin. It is subtracted from the pointer so that
    /// the piece itself, not the holder's origin, stays under the pointer.
    /// </summary>
    Vector3 actualOffset;
    
    int difficulty;

    int selectedImage;
    int previousId;


    void Awake()
    {
        PieceDetection.controller = this;
        PiecesMenuItem.controller = this;
        Puzzle.controller = this;
        ImageMenuItem.controller = this;

        MenuActive(true); 
    }

    private void Start() 
    {
        finishScreen.SetActive(false);
        confetis.SetActive(false);
        if (Desplegable.Instance != null)
            Desplegable.Instance.OnStartLevel(null);
        ManagerSound.PlayNarration(instructions);

        for(int i = 0; i < imageMenuImages.Length; i++)
        {
            // Each menu item shows its image on its first child, so puzzleImages needs at least as
            // many entries as imageMenuImages.
            imageMenuImages[i].transform.GetChild(0).GetComponent<Image>().sprite = puzzleImages[i];
        }
    }

    void Update() 
    {
        if (Input.GetKeyDown(KeyCode.Escape) && Desplegable.Instance != null)
        {
            Desplegable.Instance.CallbackReturn();
            return;
        }
    
        if(isDragging)
        {
            // Example: the piece sits at holder +(1,2) and the pointer maps to (5,5), so the
            // holder moves to (4,3) and the piece lands under the pointer. z is flattened to keep
            // it on the 2D plane.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - actualOffset;
            pos.z = 0;
            draggingPiece.transform.position = pos;
            if (Input.GetMouseButtonUp(0))
            {
                EndDraggingPiece(pieceDragging);
            }
        }

    }

    public void MenuActive(bool b)
    {
        menuObject.SetActive(b);

    }

    public void Play()
    {
        MenuActive(false);
        ManagerSound.StopType(ManagerSound.SoundType.BACKGROUND);
        // difficulty indexes the prefab. puzzleImage must already be chosen, because the new
        // puzzle reads it in its Start.
        puzzle = Instantiate(puzzlePrefabs[difficulty]).GetComponent<Puzzle>();
        draggingPiece = puzzle.draggingImageHolder.GetComponentInParent<DraggingPiece>();
    }

    public void Exit()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void SelectPuzzleSize(float value)
    {
        print("Select puzzle size: " + value);
        // Slider values are rounded to a step, so 1.6 becomes 2, which picks the outline sprite
        // and later the prefab. The sound plays only when the step changes, so dragging within one
        // step stays silent.
        int r = Mathf.RoundToInt(value);
        dificultyImage.sprite = outlineSprites[r];
        difficulty = r;
        if(r != previousId)
            ManagerSound.PlayEffect(uiSelectionAudio);
        previousId = r;

    }

    public void SelectPuzzleImage(Image image)
    {
        // Every item is unhighlighted here, and the clicked ImageMenuItem turns its own Image back
        // on right after this call, so only the latest choice stays marked.
        foreach (Image i in imageMenuImages)
        {
            i.enabled = false;
        }
        puzzleImage = image.sprite;
        ManagerSound.PlayEffect(uiSelectionAudio);
    }

    //Caso que se agarra una pieza
    public void StartDraggingPiece(int id)
    {
        Debug.Log("Controller: Start moving piece -- " + id);
        ManagerSound.PlayEffect(uiSelectionAudio);
        draggingPiece.ActivatePiece(id);
        pieceDragging = id;
        actualOffset = draggingPiece.GetOffset(id);
        isDragging = true;
        // Scrolling is frozen so the list doesn't move under the drag, and the held piece's menu
        // item is made transparent.
        puzzle.ScrollEnabled(false);
        puzzle.MenuItemActive(id, false);
        // Running Update now moves the holder to the pointer in this frame instead of the next
        // one.
        Update();
    }
    
    public void MouseOverPlace(int id)
    {
        lastPieceOver = id;
    }
    
    public void EndDraggingPiece(int id)
    {
        Debug.Log("Placing " + id + " into " + lastPieceOver);
        isDragging = false;
        draggingPiece.HidePieces();
        puzzle.ScrollEnabled(true);
        // The drop is correct only if the pointer entered the slot with this id and has not left
        // it. A wrong drop makes the menu item visible again so the piece can be retried.
        if(lastPieceOver == id)
        {
            Debug.Log("Controller: CORRECT placement -- " + id);
            ManagerSound.PlayEffect(Main.Instance.goodAnswer);
            puzzle.ShowPiece(id);
            CheckEndGame();
        }
        else
        {
            Debug.Log("Controller: INCORRECT placement -- " + id);
            ManagerSound.PlayEffect(Main.Instance.wrongAnswer);
            puzzle.MenuItemActive(id, true);
        }
    }

    void CheckEndGame()
    {
        if(puzzle.remainingPieces == 0)
        {
            print("WIN!");
            // The coroutine is started by name, so it must keep the name End.
            StartCoroutine("End");
        }
    }

    IEnumerator End()
    {
        ManagerSound.PlayEffect(Main.Instance.crowd);
        finishScreen.SetActive(true);
        confetis.SetActive(true);
        yield return new WaitForSeconds(finishScreenTime);
        // After the delay the puzzle instance is destroyed and the menu is shown, ready for Play
        // to build a new one.
        Destroy(puzzle.gameObject);
        finishScreen.SetActive(false);
        confetis.SetActive(false);
        MenuActive(true);
        if (Desplegable.Instance != null)
            Desplegable.Instance.OnStartLevel(null);
    }
}
}
