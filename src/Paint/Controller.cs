/*
 * Runs the painting screen and holds its tool state on the Drawable paper: the current brush,
 * stamp or eraser, the colour, the background and the stickers. The picker buttons and stickers
 * reach this controller through static fields set in Awake. Start then selects the starting colour
 * and brush. Saving captures the screen without UI, shows the photo and, on accept, writes it to
 * the gallery through NativeGallery; EraseAll clears the background, the paper and every sticker.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

namespace Paint
{
    public class Controller : MonoBehaviour
    {
        public AudioClip backgroundSound;
        public AudioClip instructionSound;

        [Header("Stickers")]
        public Transform stickersParent;
        public GameObject stickerPrefab;
        public List<GameObject> stickerList;

        [Header("Config")]
        public ColorButton startingColor;
        public BrushButton startingBrush;

        public AudioClip cameraFlashSound;
        public GameObject cameraFotoObject;
        public Image cameraFotoImage;

        public Camera cam;

        public Canvas canvas;

        public GameObject errorPanel;
        public Text errorText;

        public int eraserSize = 20;

        [Header("Refs screenshot")]
        public string cameraFotoResetAnimation = "Reset";
        public string cameraFotoSaveAnimation = "Save";
        public string cameraFotoTrashAnimation = "Trash";


        [Header("Refs")]
        public Animator animator;
        public Drawable paper;
        public SpriteRenderer background;
        public GameObject panelStickers;
        public GameObject panelBackgrounds;
        public GameObject panelStamps;
        public GameObject eraserOutline;

        public string showAnimation = "Show";
        public string hideAnimation = "Hide";

        public string eraserSelect = "EraserSelect";
        public string eraserUnselect = "EraserUnselect";

        [Header("Debug")]
        public Sprite camSprite;
        public Texture2D camText;

        public bool shown;

        private void Awake()
        {
            // Awake runs before any Start, so the buttons and stickers have their controller
            // before they first use it.
            ColorButton.controller = this;
            BrushButton.controller = this;
            StampButton.controller = this;
            StickerButton.controller = this;
            BackgroundButton.controller = this;
            Sticker.controller = this;
        }

        private void Start()
        {
            Debug.Log("Controller");

            // Desplegable may be absent, so each use of it is null-checked.
            if (Singleton<Desplegable>.Instance != null)
            {
                Singleton<Desplegable>.Instance.OnStartLevel(null);
            }

            // Select on the starting buttons also applies them, so the paper has a colour and
            // brush pattern before the first stroke.
            startingColor.Select();
            SetBrushColor(startingColor.color);
            startingBrush.Select();
            SetBrush(startingBrush.brush);
            paper.eraserSize = eraserSize;
            // shown tracks the panel state that ShowHide toggles between the hide and show
            // animations.
            shown = true;
            cam = Camera.main;
            

            // Stickers are tracked here so EraseAll can destroy them.
            stickerList = new List<GameObject>();
            ManagerSound.PlayBackground(backgroundSound);
            ManagerSound.PlayNarration(instructionSound);

            cameraFotoObject.SetActive(false);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && Singleton<Desplegable>.Instance != null)
            {
                Singleton<Desplegable>.Instance.CallbackReturn();
                return;
            }
        }

        public void ShowStickers()
        {
            panelStickers.SetActive(true);
            panelBackgrounds.SetActive(false);
            panelStamps.SetActive(false);
        }

        public void ShowBackgrounds()
        {
            panelStickers.SetActive(false);
            panelStamps.SetActive(false);
            panelBackgrounds.SetActive(true);
        }

        public void ShowStamps()
        {
            panelStickers.SetActive(false);
            panelStamps.SetActive(true);
            panelBackgrounds.SetActive(false);
        }

        public void ShowHide()
        {
            animator.Play(shown ? hideAnimation : showAnimation);
            shown = !shown;
        }

        public void SetBrush(Brush b)
        {
            // Choosing a brush leaves eraser and stamp mode.
            UnselectEraser();
            StampButton.Unselect();
            paper.UsingBrush = true;
            paper.UsingStamp = false;
            // The brush's pattern is resampled to its own size each time it is selected.
            paper.drawPattern = b.GetMatrix(b.size);
            paper.brush = b;
            paper.ActualBrush = b.growOnMove;
        }

        public void SetBrushColor(Color color)
        {
            // Picking a colour while erasing returns to the starting brush.
            if (paper.UsingEraser)
            {
                StampButton.Unselect();
                paper.UsingBrush = true;
                paper.UsingEraser = false;
                paper.UsingStamp = false;
                startingBrush.Select();
                SetBrush(startingBrush.brush);
            }
            paper.brushColor = color;
        }

        public void SetStamp(Texture2D stamp)
        {
            UnselectEraser();
            BrushButton.Unselect();
            paper.UsingBrush = false;
            paper.UsingStamp = true;
            int width = stamp.width;
            int height = stamp.height;
            // GetPixels needs a readable texture and lists pixels row by row from the bottom left,
            // so pattern row 0 is the bottom row; with width 2 and height 3, index 3 lands in
            // pixels[1, 1].
            Color[] color = stamp.GetPixels(0, 0, width, height);
            float[,] pixels = new float[height, width];
            int index = 0;
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    // Only alpha is kept, so the stamp's own colours do not reach the pattern.
                    pixels[j, i] = color[index].a;
                    index++;
                }
            }
            paper.drawPattern = pixels;
        }

        public void SetEraser()
        {
            // The eraser runs through the brush path and keeps the current brush pattern.
            paper.UsingBrush = true;
            paper.UsingStamp = false;
            paper.UsingEraser = true;
            animator.Play("EraserSelect");
            BrushButton.Unselect();
            StampButton.Unselect();
            eraserOutline.SetActive(true);
        }

        private void UnselectEraser()
        {
            if (!paper.UsingEraser)
            {
                return;
            }
            paper.UsingEraser = false;
            animator.Play("EraserUnselect");
            eraserOutline.SetActive(false);
        }

        public void CreateSticker(Sprite sprite)
        {
            GameObject i = Instantiate(stickerPrefab, stickersParent);
            // The new sticker is placed at 40% of the screen width and 60% of the height in screen
            // coordinates.
            i.transform.position = new Vector2(Screen.width * 0.4f, Screen.height * 0.6f);
            i.GetComponent<Sticker>().SetImage(sprite);
            stickerList.Add(i);
        }

        public void DeleteSticker(GameObject sticker)
        {
            // Only drops the reference; destroying the sticker object is not done here.
            stickerList.Remove(sticker);
        }

        public void StartResizeSticker()
        {
            // The paper stays disabled until EndResizeSticker.
            paper.enabled = false;
        }

        public void EndResizeSticker()
        {
            paper.enabled = true;
        }

        public void ChangeBackground(Sprite sprite, Color color)
        {
            background.sprite = sprite;
            background.color = color;
        }

        public void SaveDrawing()
        {
            StartCoroutine(SaveDrawingRoutine());
        }

        IEnumerator SaveDrawingRoutine()
        {
            // The canvas and Desplegable are hidden so the capture holds only the drawing.
            canvas.enabled = false;
            if (Singleton<Desplegable>.Instance != null)
                Singleton<Desplegable>.Instance.Hide();

            // CaptureScreenshotAsTexture reads the finished frame, so the capture waits for the
            // end of the frame.
            yield return new WaitForEndOfFrame();

            // The last photo, saved or not, is released before the new one replaces it.
            Destroy(camSprite);
            Destroy(camText);
            camText = ScreenCapture.CaptureScreenshotAsTexture();
            camText.LoadImage(camText.EncodeToPNG());
            camSprite = Sprite.Create(camText, new Rect(0, 0, camText.width, camText.height), new Vector2(0.5f, 0.5f));

            canvas.enabled = true;
            if (Singleton<Desplegable>.Instance != null)
                Singleton<Desplegable>.Instance.Show();

            // The photo and flash sound appear in the fade callback.
            Singleton<Fade>.Instance.FadeToWhite(Fade.Option.Additive, 0.1f, 0.1f, () => {
                ManagerSound.PlayEffect(cameraFlashSound);

                cameraFotoImage.sprite = camSprite;
                cameraFotoObject.SetActive(true);
                animator.Play(cameraFotoResetAnimation);
            });
        }

        public void SaveDrawingShowFotoCallbackAccept()
        {
            // Slashes, spaces and colons are replaced so the date and time can be used as a file
            // name; the time keeps a later save the same day from overwriting an earlier one.
            string t = DateTime.Now.ToString();
            t = t.Replace('/', '-');
            t = t.Replace(' ', '_');
            t = t.Replace(':', '_');
            NativeGallery.SaveImageToGallery(camText, "Zalsavo", "Zalsavo" + t + ".jpg", SaveDrawingCallback);
        }
        public void SaveDrawingShowFotoCallbackDecline()
        {
            animator.Play(cameraFotoTrashAnimation);
        }

        // Callback function
        void SaveDrawingCallback(string error)
        {
            // An empty or null error string means the save succeeded.
            if (string.IsNullOrEmpty(error))
            {
                animator.Play(cameraFotoSaveAnimation);
            }
            else
            {
                SaveDrawingErrorHandling(error);
            }
        }

        void SaveDrawingErrorHandling(string error)
        {
            errorPanel.SetActive(true);
            errorText.text = error;
        }

        public void SaveDrawingTrash()
        {
            // Frees the captured photo after it has been declined.
            Destroy(camSprite);
            Destroy(camText);
        }

        public void EraseAll()
        {
            background.sprite = null;
            background.color = Color.white;
            paper.ResetCanvas();

            //Erase stickers:
            while (stickerList.Count > 0)
            {
                // Stickers are destroyed from the front until the list is empty.
                Destroy(stickerList[0]);
                stickerList.RemoveAt(0);
            }
        }
    }
}
