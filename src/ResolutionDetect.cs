/*
 * Sets the CanvasScaler's width-or-height match once at Start from the screen's aspect ratio.
 * InitRatio maps width divided by height to a Ratio value by exact comparison, and FixedUI sets
 * matchWidthOrHeight for it: 0, 1, or 0.717 for a ratio of 0.75.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResolutionDetect : MonoBehaviour
{
    private enum Ratio
    {
        Ratio32,
        Ratio43,
        Ratio53,
        Ratio169,
        Ratio1610,
        Ratio85,
        Ratio75128,
        Ratio4574,
        Ratio90151,
        Ratio185_9
    }

    public CanvasScaler canvasScale;

    private void Start()
    {
        Ratio ratio = InitRatio();
        FixedUI(ratio);
    }

    private Ratio InitRatio()
    {
        float width = Screen.width;
        float height = Screen.height;
        // scr is width over height, so a portrait 1080×1920 screen gives exactly 0.5625 and
        // Ratio169. Float equality means only sizes giving these exact values match, and the first
        // match wins.
        float scr = width / height;
        if (scr == 0.625f)
        {
            return Ratio.Ratio1610;
        }

        if (scr == 0.5625f)
        {
            return Ratio.Ratio169;
        }

        if (scr == 0.75f)
        {
            return Ratio.Ratio43;
        }

        if (scr == (2f / 3f))
        {
            return Ratio.Ratio32;
        }

        if (scr == 0.6f)
        {
            return Ratio.Ratio53;
        }

        if (scr == 0.625f)
        {
            return Ratio.Ratio85;
        }

        if (scr == 0.5859375f)
        {
            return Ratio.Ratio75128;
        }

        if (scr == 0.6081081f)
        {
            return Ratio.Ratio4574;
        }

        if (scr == 0.5960265f)
        {
            return Ratio.Ratio90151;
        }

        if (scr == 2.0555556f)
        {
            return Ratio.Ratio185_9;
        }

        // Unlisted ratios get Ratio169 and so match width.
        return Ratio.Ratio169;
    }

    /// <summary>
    /// In CanvasScaler, 0 scales the UI by screen width, 1 by height, and 0.717 blends the two,
    /// leaning toward height.
    /// </summary>
    private void FixedUI(Ratio ratio)
    {
        switch (ratio)
        {
            case Ratio.Ratio1610:
                canvasScale.matchWidthOrHeight = 0;
                break;

            case Ratio.Ratio169:
                canvasScale.matchWidthOrHeight = 0;
                break;

            case Ratio.Ratio32:
                canvasScale.matchWidthOrHeight = 0;
                break;

            case Ratio.Ratio43:
                canvasScale.matchWidthOrHeight = 0.717f;
                break;

            case Ratio.Ratio53:
                canvasScale.matchWidthOrHeight = 1;
                break;

            case Ratio.Ratio85:
                canvasScale.matchWidthOrHeight = 1;
                break;

            case Ratio.Ratio185_9:
                canvasScale.matchWidthOrHeight = 0;
                break;
            case Ratio.Ratio75128:
                canvasScale.matchWidthOrHeight = 1;
                break;
            case Ratio.Ratio4574:
                canvasScale.matchWidthOrHeight = 1;
                break;
            case Ratio.Ratio90151:
                canvasScale.matchWidthOrHeight = 1;
                break;
        }
    }
}
