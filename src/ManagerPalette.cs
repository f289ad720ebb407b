/*
 * Keeps fixed colors and converts between Unity colors and three other forms: CMYK percentages,
 * packed 0xRRGGBB integers and six-digit hex strings. The conversions are independent static
 * functions with no shared state.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ManagerPalette
{
    public static Color TransparentWhite = new Color(1f, 1f, 1f, 0f);
    public static Color Transparent1 = new Color(1f, 1f, 1f, 0.1f);
    public static Color TransparentBlack = new Color(0f, 0f, 0f, 0f);

    public static Color[] Colors = {new Color (0.4f, 0.7f, 0.2f),
        new Color (0.4f, 0f, 0.5f),
        new Color (0f, 0.7f, 0.64f),
        new Color (0.85f, 0.7f, 0.23f)
    };

    /// <summary>
    /// Holds the same values in the same order as the ColorsPantone table, without the names.
    /// </summary>
    public static int[] ColorsHex = {
            0x046A38,
            0x009639,
            0x40C1AC,
            0xF4DA40,
            0x9BCBEB,
            0x407EC9,
            0x0033A0,
            0x041E42,
            0xE4002B,
            0xED8B00,
            0xF1C400
        };

    public static Dictionary<string, int> ColorsPantone = new Dictionary<string, int>()
    {
        {"PANTONE 349C", 0x046A38},
        {"PANTONE 355C", 0x009639},
        {"PANTONE 7465C", 0x40C1AC},
        {"PANTONE 7404C", 0xF4DA40},
        {"PANTONE 291C", 0x9BCBEB},
        {"PANTONE 660C", 0x407EC9},
        {"PANTONE 286C", 0x0033A0},
        {"PANTONE 282C", 0x041E42},
        {"PANTONE 185C", 0xE4002B},
        {"PANTONE 144C", 0xED8B00},
        {"PANTONE 7406C", 0xF1C400}
    };

    /// <summary>
    /// Inputs are percentages from 0 to 100, and each channel is (1 - ink) * (1 - k). For example,
    /// c 0, m 100, y 100, k 0 gives pure red.
    /// </summary>
    public static Color CMYK2Color(int c, int m, int y, int k)
    {
        float cPercent = (float)c / 100;
        float mPercent = (float)m / 100;
        float yPercent = (float)y / 100;
        float kPercent = (float)k / 100;

        float white = 1 - kPercent;
        float r = (1 - cPercent) * white;
        float g = (1 - mPercent) * white;
        float b = (1 - yPercent) * white;

        return new Color(r, g, b, 1);
    }

    public static Color Hex2Color(int hex, float alpha)
    {
        // The shifts pick out the red, green and blue bytes, and dividing each float by 255 maps
        // it to the range 0 to 1, so 0xFF8000 gives 1, about 0.502 and 0.
        float r = (hex >> 16 & 0xFF);
        float g = (hex >> 8 & 0xFF);
        float b = (hex & 0xFF);

        r = r / 0xFF;
        g = g / 0xFF;
        b = b / 0xFF;

        return new Color(r, g, b, alpha);
    }

    public static string Color2Hex(Color32 color)
    {
        // X2 writes each byte as two uppercase hex digits and alpha is dropped, so red gives
        // #FF0000.
        string code = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return '#' + code;
    }

    /// <summary>
    /// Reads the first six characters as RRGGBB with no leading '#', so Color2Hex output needs its
    /// '#' removed first. Shorter strings or non-hex digits throw, and alpha is always 1.
    /// </summary>
    public static Color Hex2Color(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

        return new Color32(r, g, b, 0xFF);
    }
}
