/*
 * Sets the aspect ratio once at Start, choosing the mobile ratio when Ratios.Ratio() is below
 * Ratios.ScaleFitRatio and the tablet ratio otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundFitter : AspectRatioFitter
{
	void Start()
	{
		this.aspectRatio = Ratios.Ratio() < Ratios.ScaleFitRatio ? Ratios.MobileRatio : Ratios.TabletRatio;
	}
}
