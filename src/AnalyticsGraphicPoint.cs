/*
 * One bar of the chart, built from instances of `pointValue` placed under `points`. `setValues`
 * picks a color from `colors` or `negativeColors` by the sign and size of y and adds a single
 * segment. `AddNew3DPoint` adds one stacked segment per call, using a color chosen by the caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsGraphicPoint : MonoBehaviour
{
    public GameObject higherSymbol, pointValue, points;
    public GameObject[] higherSymbols;
    public Text subValue;

    public Color[] colors = new Color[] { Color.red, Color.yellow, Color.green };
    public Color[] negativeColors = new Color[] { Color.yellow, Color.red };

    public void showSubValue(string text)
    {
        subValue.text = text;
        subValue.gameObject.SetActive(true);
    }

    public void setValues(float y, float graphHeigth, string textX, string textY, string labelX = "", string labelY = "")
    {
        // If either palette is empty, the bar gets no segment at all.
        if (colors.Length == 0
            || negativeColors.Length == 0)
        {
            return;
        }

        Color[] colorsToUse;
        if (y >= 0f)
        {
            colorsToUse = colors;
        }
        else
        {
            colorsToUse = negativeColors;
        }
        y = Mathf.Abs(y);

        // y spreads over the palette's stops. Example: red, yellow, green with y 0.75 gives 1.5, a
        // half blend of yellow and green; y above 1 lands on the last color.
        Color useColor = colorsToUse[0];
        float lerp = y * (colorsToUse.Length - 1);
        int intLerp = Mathf.FloorToInt(lerp);
        if (intLerp >= 0)
        {
            if (intLerp + 1 < colorsToUse.Length)
            {
                float ratioLerp = lerp - (float)intLerp;
                useColor = Color.Lerp(colorsToUse[intLerp], colorsToUse[intLerp + 1], ratioLerp);
            }
            else if (intLerp < colorsToUse.Length)
            {
                useColor = colorsToUse[intLerp];
            }
            else
            {
                useColor = colorsToUse[colorsToUse.Length - 1];
            }
        }

        GameObject goVal = Instantiate(pointValue);
        goVal.transform.SetParent(points.transform, false);
        goVal.GetComponent<AnalyticsGraphicPointValue>().setValues(y, 0f, graphHeigth, useColor, textX, textY, true, string.Empty, string.Empty, labelX, labelY);
        goVal.SetActive(true);

        // Values above the top of the axis show `higherSymbol`, with each symbol tinted in the bar
        // color but keeping its own alpha.
        if (y > 1f)
        {
            higherSymbol.SetActive(true);
            foreach (GameObject higherS in higherSymbols)
            {
                useColor.a = higherS.GetComponent<Image>().color.a;
                higherS.GetComponent<Image>().color = useColor;
            }
        }
    }

    public void AddNew3DPoint(float y, float cumulativeY, float graphHeigth, Color color, string textX, string textY, bool isLast, string textX3D, string textY3D, string labelX = "", string labelY = "")
    {
        GameObject goVal = Instantiate(pointValue);
        goVal.transform.SetParent(points.transform, false);
        // Each new segment becomes the first child of `points`, so the hierarchy holds segments in
        // reverse call order.
        goVal.transform.SetAsFirstSibling();
        goVal.GetComponent<AnalyticsGraphicPointValue>().setValues(y, cumulativeY, graphHeigth, color, textX, textY, isLast, textX3D, textY3D, labelX, labelY);
        goVal.SetActive(true);
    }
}
