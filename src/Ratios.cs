using UnityEngine;

/// <summary>
/// The game is landscape. Ratio() is the screen's height over its width: 0.56 on a 16:9 phone and
/// 0.75 on a 4:3 tablet, so a screen below ScaleFitRatio is phone-shaped. MobileRatio and
/// TabletRatio are the background's width over height for each.
/// </summary>
public static class Ratios
{
    public const float ScaleFitRatio = 2f / 3f;
    public const float MobileRatio = 16f / 9f;
    public const float TabletRatio = 4f / 3f;

    static float ratio;

    public static void Initialize()
    {
        ratio = (float)Screen.height / Screen.width;
    }

    public static float Ratio()
    {
        return ratio;
    }
}
