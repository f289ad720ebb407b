/*
 * Scene-change singleton that chooses between an animated panel and a colour fade. The panel is
 * allowed only after MemoryRoutine finds more than maxMemoryTransition megabytes free. GoToScene
 * then plays the in animation, loads the scene after transitionInDuration, and on completion plays
 * the out animation and hides the panel. Otherwise it fades to fadeColor over 0.2 s, loads the
 * scene, and fades back to transparent over 0.3 s once loading completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Transition : Singleton<Transition>
{
    [Header("Transition")]
    public GameObject transitionsPanel;
    public Animator transitionsAnimator;
    public int maxMemoryTransition = 300;
    public float memoryCheckTimer = .5f;
    public float transitionInDuration = 1f;
    public string transitionInName = "In";
    public float transitionOutDuration = 1f;
    public string transitionOutName = "Out";

    [Header("Debug")]
    public int freeMemory;
    public int systemMemorySize;
    public bool canUseTransitions;
    /// <summary>
    /// MemoryRoutine yields this; while it is null, that is a one-frame wait.
    /// </summary>
    private IEnumerator wait;
    public Color fadeColor1;

    [Header("Fade")]
    public Color fadeColor = Color.white;
    
    protected override void OnAwakeCallback()
    {
        // Stays false until MemoryRoutine has measured the free memory, so GoToScene fades until then.
        canUseTransitions = false;
        systemMemorySize = SystemInfo.systemMemorySize;
        StartCoroutine(MemoryRoutine());

        // fadeColor1 is fadeColor made transparent, and fadeColor is forced opaque, so the fade
        // goes out and back in the same hue.
        fadeColor1 = fadeColor;
        fadeColor1.a = 0f;

        fadeColor.a = 1f;
    }

    private IEnumerator MemoryRoutine()
    {
        yield return wait;

        // Subtracts the managed heap in megabytes from system memory in megabytes. For example,
        // 2048 MB with 100 MB managed gives 1948, which is above the default 300.
        freeMemory = systemMemorySize - (int)(System.GC.GetTotalMemory(false) / 1024 / 1024);

        canUseTransitions = freeMemory > maxMemoryTransition;
    }

    public void GoToScene(string scene)
    {
        Debug.Log("Transition: GoToScene pre");

        // Read at call time, so a call made before MemoryRoutine has measured uses the fade.
        if (canUseTransitions)
        {
            transitionsPanel.SetActive(true);
            transitionsAnimator.Play(transitionInName);

            StartCoroutine(AnimationRoutine(transitionInDuration, () =>
            {
                // The out animation is started by the load's completed event, not after a fixed
                // time.
                ManagerScenes.LoadScene(scene).completed += LoadSceneAnimationCompleted;
                Debug.Log("Transition: GoToScene TRANSITION");
            }));
        }
        else
        {
            Singleton<Fade>.Instance.FadeBack(fadeColor1, fadeColor, .2f, () =>
            {
                Debug.Log("Transition: GoToScene FADE");
                ManagerScenes.LoadScene(scene).completed += LoadSceneFadeCompleted;
            });
        }

        Debug.Log("Transition: GoToScene post");
    }

    public void LoadSceneFadeCompleted(UnityEngine.AsyncOperation ao)
    {
        // Fades from opaque back to transparent once the new scene has loaded.
        Singleton<Fade>.Instance.FadeBack(fadeColor, fadeColor1, .3f);
    }

    private IEnumerator AnimationRoutine(float time, System.Action a = null)
    {
        yield return new WaitForSeconds(time);

        a?.Invoke();
    }

    public void LoadSceneAnimationCompleted(UnityEngine.AsyncOperation ao)
    {
        transitionsAnimator.Play(transitionOutName);

        // The panel is hidden only after transitionOutDuration, so the out animation can finish
        // first.
        StartCoroutine(AnimationRoutine(transitionOutDuration, () =>
        {
            transitionsPanel.SetActive(false);
        }));
    }
}
