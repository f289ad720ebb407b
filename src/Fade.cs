/*
 * Runs full-screen colour fades on one of two UI images, each as a coroutine on this singleton. A
 * fade sets the image to a start colour, enables it and blends toward an end colour over the ramp
 * time. It may then hold and blend back, calling optional callbacks after each stage. The black
 * and white helpers and FadeTo share one routine, while FadeHalf and FadeBack stop at the end
 * colour and use only the standard image. When a fade finishes, an image left nearly transparent
 * is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Fade : Singleton<Fade>
{
    public enum Option { Standard, Additive }

    public Image imageStandard;
    public Image imageAdditive;

	/// <summary>
	/// Both images start hidden; each fade enables its image before blending.
	/// </summary>
	override protected void OnAwakeCallback ()
    {
        imageStandard.enabled = false;
        imageAdditive.enabled = false;
    }

    public void FadeToBlack(Option option, float raise = 0.3f, float duration = 1, Action raiseCallback = null, Action durationCallback = null, Action endCallback = null)
    {
        FadeTo(ManagerPalette.TransparentBlack, Color.black, option, raise, duration, raiseCallback, durationCallback, endCallback);
    }

    public void FadeToWhite(Option option, float raise = 0.3f, float duration = 1, Action raiseCallback = null, Action durationCallback = null, Action endCallback = null)
    {
        FadeTo(ManagerPalette.TransparentWhite, Color.white, option, raise, duration, raiseCallback, durationCallback, endCallback);
    }

    public void FadeTo(Color start, Color end, Option option, float raise = 0.3f, float duration = 1, Action raiseCallback = null, Action durationCallback = null, Action endCallback = null)
	{
        StartCoroutine(Routine(start, end, option, raise, duration, raiseCallback, durationCallback, endCallback));
	}

	/// <summary>
	/// The ramps advance by scaled Time.deltaTime, so a time scale of zero stalls them, while the
	/// hold waits in real time. A raise of zero skips both ramp loops, which leaves the image at c1
	/// and fires the callbacks at once.
	/// </summary>
	IEnumerator Routine(Color c1, Color c2, Option option, float r, float d, Action rC, Action dC, Action eC)
	{
        Image image = (option == Option.Standard ? imageStandard : imageAdditive);

        image.color = c1;
        image.enabled = true;

		float _d = 0;
        while(_d < r)
		{
		    yield return null;
		    _d += Time.deltaTime;
            // Color.Lerp clamps the fraction to one, so a last frame that overshoots lands exactly
            // on c2; with r of 0.3 and 0.1-second frames, the colour steps through one third, two
            // thirds and the end colour.
            image.color = Color.Lerp(c1, c2, _d/r);
		}

		if(rC != null) rC();

        yield return new WaitForSecondsRealtime(d);

        if(dC != null) dC();

        _d = 0;
        while(_d < r)
        {
            yield return null; 
            _d += Time.deltaTime; 
            image.color = Color.Lerp(c2, c1, _d/r);
        }

        if(eC != null)
			eC();

        // The image has blended back to c1, so a start alpha under 0.05 hides it.
        if(c1.a < 0.05f)
        {
            image.enabled = false;
        }
        else
            image.enabled = true;
    }

	public void FadeHalf(Color start, Color end, float raise = 0.3f, float duration = 1, Action raiseCallback = null, Action durationCallback = null)
	{
		StartCoroutine(RoutineHalf(start, end, raise, duration, raiseCallback, durationCallback));
	}

	IEnumerator RoutineHalf(Color c1, Color c2, float r, float d, Action rC, Action dC)
	{
        imageStandard.color = c1;
        imageStandard.enabled = true;

		float _d = 0;
		while(_d < r)
		{
			yield return null;
			_d += Time.deltaTime;
            imageStandard.color = Color.Lerp(c1, c2, _d/r);
		}

		if(rC != null) rC();

        yield return new WaitForSecondsRealtime(d);

        if(dC != null) dC();

        // Unlike the full fade, the image stays at c2, so the end colour's alpha decides whether
        // it stays visible.
        if(c2.a < 0.05f)
        {
            imageStandard.enabled = false;
        }
        else
            imageStandard.enabled = true;
	}
	
	public void FadeBack(Color start, Color end, float raise = 0.3f, Action raiseCallback = null)
	{
		StartCoroutine(RoutineHalf(start, end, raise, raiseCallback));
	}

	/// <summary>
	/// Runs the same ramp as the other overload but has no hold, so only one callback fires, after
	/// the ramp.
	/// </summary>
	IEnumerator RoutineHalf(Color c1, Color c2, float r, Action rC)
	{
        imageStandard.color = c1;
        imageStandard.enabled = true;

		float _d = 0;
		while(_d < r)
		{
			yield return null;
			_d += Time.deltaTime;
            imageStandard.color = Color.Lerp(c1, c2, _d/r);
		}

		if(rC != null) rC();

        if(c2.a < 0.05f)
        {
            imageStandard.enabled = false;
        }
        else
            imageStandard.enabled = true;
	}
}
