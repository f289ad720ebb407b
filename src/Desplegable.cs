/*
 * Drives a collapsible menu made of two layers: invisible slot objects (the "Pos" fields, laid out
 * under groupPos by GridLayoutResize) and visible display objects (the "Display" fields) that are
 * sized to the grid cell and slid over those slots. Awake waits until the grid layout has
 * finished, then sizes the displays, records the background offset and shows the collapsed state.
 * Level start and end events swap the options button for the return button. Callback toggles
 * expansion, and each toggle slides the background panel toward the end of the group. Language and
 * shop clicks are handed to other code through static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvraTro;

public class Desplegable : Singleton<Desplegable>
{
	[Header("Shop")]
	public bool disableShop;
	public GameObject shopPosition;
	public GameObject shopDisplay;
	public bool forceCanvas;

	/// <summary>
	/// True between a level starting and it ending or the player returning.
	/// </summary>
	[HideInInspector] public bool inGame;
	/// <summary>
	/// Expand and Collapse keep this flag in step with the slots; Callback reads it to decide which
	/// one runs.
	/// </summary>
	[HideInInspector] public bool collapsed;
	

	[Header("Position")]
	public Transform groupPos;
	public GridLayoutResize gridLayoutResize;
	public GameObject optionsPos;
	public GameObject returnPos;
	/// <summary>
	/// Parallel to expandedDisplay: index i of one array is the slot for index i of the other, and
	/// Collapse and Expand index both with the length of this array.
	/// </summary>
	public GameObject[] expandedPos;


	[Header("Dislpay")]
	public Transform groupDisplay;
	public Transform backgroundDisplay;
	public GameObject optionsDisplay;
	public GameObject returnDisplay;
	public GameObject[] expandedDisplay;

	/// <summary>
	/// Horizontal distance kept between the background and the last slot, measured once in
	/// ResizeDisplay.
	/// </summary>
	private float backgroundOffsetX;
	/// <summary>
	/// World y of the background, captured once so background slides only move it horizontally.
	/// </summary>
	private float backgroundY;

	[Header("Sound")]
	public Image soundImage;
	public Sprite soundOn;
	public Sprite soundOff;

	[Header("Lenguage")]
	public Text lenguageText;

	public float moveDuration = 0.4f;

	public delegate void DesplegableEvent(Desplegable desplegable);
	public static event DesplegableEvent ClickLenguage;
	public static event DesplegableEvent ClickShop;

	protected override void OnAwakeCallback() {
		inGame = false;
		collapsed = true;

		// Resets the background panel to its anchor before any offset is measured from it.
		backgroundDisplay.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		if (disableShop)
		{
			shopPosition.SetActive(false);
			shopDisplay.SetActive(false);
		}

		Level.OnStart += OnStartLevel;
		Level.OnEnd += OnEndLevel;
		Level.OnRestart += OnReplayLevel;

		Menu.Lenguage.OnLenguageChange += OnLanguageChange;

		// If user data is not loaded yet, the language label is refreshed later by OnDataLoad
		// instead.
		if (ManagerUser.READY)
		{
			OnLanguageChange(ManagerUser.UserInfo.Language);
		}
		else 
		{
			ManagerUser.OnDataLoad += OnDataLoad;
		}

		if (gridLayoutResize.finished)
			ResizeDisplay();
		else
			StartCoroutine(WaitForResize());
	}

	IEnumerator WaitForResize()
	{
		// WaitWhile polls the condition every frame, so this resumes on the first frame after the
		// grid reports finished.
		yield return new WaitWhile(() => !gridLayoutResize.finished);
		ResizeDisplay();
	}

	void ResizeDisplay()
	{
		// Every display is given the grid's cell size so it covers its slot exactly.
		optionsDisplay.GetComponent<RectTransform>().sizeDelta = gridLayoutResize.layout.cellSize;
		returnDisplay.GetComponent<RectTransform>().sizeDelta = gridLayoutResize.layout.cellSize;
		for (int i = 0; i < expandedDisplay.Length; i ++)
		{
			expandedDisplay[i].GetComponent<RectTransform>().sizeDelta = gridLayoutResize.layout.cellSize;
		}

		// Forcing a canvas update makes the slot positions read below reflect the layout that was
		// just set.
		if (forceCanvas)
			Canvas.ForceUpdateCanvases();

		// Example: background x 300 and options slot x 100 give 200, then 180 after the next line;
		// BackgroundRoutine later targets the chosen slot's x plus 180.
		backgroundOffsetX = backgroundDisplay.position.x - optionsPos.transform.position.x;
		backgroundOffsetX -= 20;
		backgroundY = backgroundDisplay.position.y;
		
		optionsDisplay.transform.position = optionsPos.transform.position;
		// The return display sits on the options slot, so the two buttons share a place and only
		// one is shown at a time.
		returnDisplay.transform.position = optionsPos.transform.position;

		Options(true);
		Return(false);
		foreach (var item in expandedPos)
		{
			item.SetActive(false);
		}
		foreach (var item in expandedDisplay)
		{
			item.SetActive(false);
		}
	}

	// outsorce methods // 
	public void OnStartLevel(Level level)
	{
		// In game the menu collapses its expanded items and shows return in place of options.
		inGame = true;
		foreach (var item in expandedPos)
		{
			item.SetActive(false);
		}
		foreach (var item in expandedDisplay)
		{
			item.SetActive(false);
		}
		Options(false);
		Return(true);
		// The background slides after a 0.1-second delay, starting from wherever it is then.
		StartCoroutine(Utils.ActionRoutine(0.1f, delegate {
			Background();
		}));
	}

	public void OnEndLevel(Level level)
	{
		inGame = false;
		foreach (var item in expandedPos)
		{
			item.SetActive(false);
		}
		foreach (var item in expandedDisplay)
		{
			item.SetActive(false);
		}
		Options(true);
		Return(false);
	}

	public void OnReplayLevel(Level level)
	{
		// A replay is treated exactly like a fresh level start.
		OnStartLevel(level);
	}

	public void OnLanguageChange(string code)
	{
		lenguageText.GetComponent<AutotranslatedText>().UpdateText();
	}

	public void OnDataLoad(System.Object o)
	{
		lenguageText.GetComponent<AutotranslatedText>().UpdateText();
	}


	// callbacks //
	public void Callback()
	{
		// Collapse or Expand
		if (collapsed)
		{
			// Expand and Collapse both stop every running coroutine first, so the background slide
			// is started after them and is not cancelled.
			Expand();
		}
		else
		{
			Collapse();
		}

		Background();
	}

	void Collapse()
	{
		// disable Actions
		StopAllCoroutines();

		// move the views and positions 
		for (int i = 0; i < expandedPos.Length; i ++)
		{
			// Each shown item slides from where it is into the options button and is then hidden.
			if (expandedDisplay[i].activeSelf)
				StartCoroutine(FollowRoutine(expandedDisplay[i].transform, expandedDisplay[i].transform.position, optionsPos.transform, false));
			// The slot is hidden at once while its display is still sliding, so the layout changes
			// before the animation ends.
			expandedPos[i].SetActive(false);
			
		}

		collapsed = true;
	}

	void Expand()
	{
		// disable Actions
		StopAllCoroutines();

		// move the views
		for (int i = 0; i < expandedPos.Length; i ++)
		{
			// With the shop disabled, its slot and display stay hidden while every other item
			// expands.
			if (!disableShop ||expandedPos[i] != shopPosition)
			{
				expandedPos[i].SetActive(true);
				// Each display starts on the options slot and slides out to its own slot, staying
				// visible at the end.
				StartCoroutine(FollowRoutine(expandedDisplay[i].transform, optionsPos.transform.position, expandedPos[i].transform, true));
			}
		}
		collapsed = false;
	}

	void Options(bool active)
	{
		optionsPos.SetActive(active);
		optionsDisplay.SetActive(active);
	}

	void Return(bool active)
	{
		returnPos.SetActive(active);
		returnDisplay.SetActive(active);
	}

	void Background()
	{
		StartCoroutine(BackgroundRoutine());
	}

	public void CallbackLenguage()
	{
		// The events are raised only when something has subscribed.
		if (ClickLenguage != null)
		ClickLenguage(this);
	}

	public void CallbackShop()
	{
		
		print("Click shop");
		if (ClickShop != null)
		ClickShop(this);
	}

	public void CallbackReturn()
	{
		inGame = false;
		Collapse();
		Return(false);
		Options(true);

		// Background, effect and narration sounds are each stopped with an argument of 1 before
		// the scene change to "Menu".
		ManagerSound.StopType(ManagerSound.SoundType.BACKGROUND, 1);
		ManagerSound.StopType(ManagerSound.SoundType.EFFECT, 1);
		ManagerSound.StopType(ManagerSound.SoundType.NARRATION, 1);

		Transition.Instance.GoToScene("Menu");
	}

	public void CallbackSound()
	{
		// The value returned by ManagerUser's sibling ManagerSound.Mute() picks the icon: true
		// shows soundOff, false shows soundOn; the setting is then saved.
		soundImage.sprite = ManagerSound.Mute()? soundOff : soundOn;
		
		ManagerUser.DataSave();
	}

	public void Show()
	{
		// Only the visible layer is toggled; the slot objects keep their state.
		groupDisplay.gameObject.SetActive(true);
	}

	public void Hide()
	{
		groupDisplay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves t1 from start toward t2, reading t2's position each frame so a moving target is
	/// followed. On the last frame t/moveDuration can exceed 1, and Vector3.Lerp clamps it, so t1
	/// ends exactly on t2 before being set to finalActive.
	/// </summary>
	IEnumerator FollowRoutine(Transform t1, Vector3 start, Transform t2, bool finalActive)
	{
		float t = 0;
		t1.gameObject.SetActive(true);
		t1.position = start;
		while (t < moveDuration)
		{
			yield return null;
			t += Time.deltaTime;

			t1.position = Vector3.Lerp(start, t2.position, t / moveDuration);
		}
		t1.gameObject.SetActive(finalActive);
	}

	IEnumerator BackgroundRoutine()
	{
		float t = 0;
		Vector3 start = backgroundDisplay.position;
		// Target is the transform Utils.GetLastActive picks from groupPos, shifted by the stored
		// offset and held at the stored y.
		Vector3 end = Utils.GetLastActive(groupPos).position;
		end.x += backgroundOffsetX;
		end.y = backgroundY;
		while (t < moveDuration)
		{
			yield return null;
			t += Time.deltaTime;

			// Lerp clamps the last frame, so the panel lands exactly on end after moveDuration
			// seconds.
			backgroundDisplay.position = Vector3.Lerp(start, end, t / moveDuration);
		}
	}
}
