/*
 * Maps a fraction to a color along the evenly spaced stops in `colorGraph`, blending the two stops
 * around the value; values past 1 give the last stop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class AnalyticsGraphicColorDef
{

    public AnalyticsGraphicStandard.AnalyticsGraphicColorMethod methodName;
    public List<Color> colorGraph;

    public Color getColorFromPercent(float value)
    {
        for (int a = 0; a < colorGraph.Count - 1; a++)
        {
            // Example: three stops and value 0.75 fall in the second segment at blend 0.5.
            float valMin = a / (float)(colorGraph.Count - 1);
            float valMax = (a + 1) / (float)(colorGraph.Count - 1);
            if (value <= valMax)
            {
                return Color.Lerp(colorGraph[a], colorGraph[a + 1], (value - valMin) / (valMax - valMin));
            }
        }
        return colorGraph.Last();
    }
}
