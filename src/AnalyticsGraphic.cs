/*
 * Draws a bar chart as UI. `init` stores the raw points, axis ranges and localized texts, and
 * `setDateTime` optionally supplies date bounds for a date X axis. Each call to `construct`
 * rebuilds the chart from scratch: it narrows the stored ranges by the lerp fractions, can halve
 * the data with `reduceGraph` until few enough points remain in view, and hands the result to
 * `constructGraph`, which spawns one `AnalyticsGraphicPoint` per visible x. `recordInput` turns a
 * bound typed by the user into new lerp fractions for the next `construct`. With
 * `use3DCoordinates`, each x also owns a stack of (z, count) pairs from `coordinate3D`, drawn as
 * colored segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsGraphic : MonoBehaviour
{
    public ChangeableValue labelMaxY, labelMinY, labelMaxX, labelMinX;
    public Text labelTitle, labelSubTitle;
    public Image logo;
    public Text labelDescX, labelDescY;
    public GameObject graphPoint, graph;

    private List<Vector2> _coordinate;
    /// <summary>
    /// Keyed by a plotted point's x. Each list holds pairs drawn as stacked segments of that
    /// point's bar, with the pair's x shown as Z and its y as Count. When `use3DCoordinates` is
    /// set, every x that stays in view must be a key here, because `constructGraph` indexes the
    /// dictionary directly.
    /// </summary>
    public Dictionary<float, List<Vector2>> coordinate3D = new Dictionary<float, List<Vector2>>();
    private float _minX, _maxX, _minY, _maxY;
    private string _title, _titleValue, _logoName, _xName, _yName;
    private int _showSubTextFraction;
    /// <summary>
    /// Fractions of the stored [min, max] ranges that bound the visible window, where 0 and 1 show
    /// everything. Example: `_minX` 0, `_maxX` 200 and `lerpMinX` 0.25 start the view at x 50.
    /// </summary>
    public float lerpMinX, lerpMaxX = 1f, lerpMinY, lerpMaxY = 1f;

    private bool _isDateTimeX;
    public bool maxYIsFixed;
    public bool recordCSV;
    public bool dontDisplayX;
    /// <summary>
    /// Largest number of in-view points kept; 0 or less turns reduction off.
    /// </summary>
    public int reduceGraphTo;
    public bool use3DCoordinates;
    /// <summary>
    /// Working copy of `coordinate3D`, rebuilt by each `construct` and merged in place by
    /// `reduceGraph`.
    /// </summary>
    private Dictionary<float, List<Vector2>> usedcoordinate3D = new Dictionary<float, List<Vector2>>();
    public GraphReductionMethod reduceGraphMethod;

    /// <summary>
    /// Palette cycled over the distinct z values, so with these ten colors the eleventh distinct z
    /// reuses the first.
    /// </summary>
    public Color[] colorCoord3D = new Color[] { Color.red, Color.blue, Color.green, Color.yellow, Color.magenta, Color.cyan, Color.white, Color.grey, new Color(1f, 0.5f, 0.0f), new Color(0.5f, 0.0f, 1f) };

    private DateTime _minDateTimeX, _maxDateTimeX;
    /// <summary>
    /// Day offsets forward from `_minDateTimeX` and back from `_maxDateTimeX`. They are set by
    /// `recordInput` and used only to build the date texts of the X bounds.
    /// </summary>
    public double lerpAddTotalDays, lerpRemoveTotalDays;
    /// <summary>
    /// Points spawned by the last `constructGraph`, destroyed at the start of the next `construct`.
    /// </summary>
    private List<GameObject> instanciatePoint = new List<GameObject>();
    private float graphHeight;

    public Color[] colors;
    public Color[] negativeColors;
    public Text graphNote;
    public GameObject graphNoteOpener;
    /// <summary>
    /// When not empty, this text is shown in `graphNote` and its opener is activated.
    /// </summary>
    public string graphExplication = string.Empty;

    public enum GraphReductionMethod
    {
        SKIP, ADDITION, AVERAGE
    }

    /// <summary>
    /// Must run before `construct`, which reads `_coordinate` without a null check. Every text
    /// argument goes through `AnalytoolLocalization`, and the current height of `graph` is captured
    /// as the full bar height.
    /// </summary>
    public void init(List<Vector2> coordinate, float minX, float maxX, float minY, float maxY, string title, string titleValue, string logoName, string xName, string yName, bool isDateTimeX = false, int showSubTextFraction = 0)
    {
        _coordinate = coordinate;
        _minX = minX;
        _maxX = maxX;
        _minY = minY;
        _maxY = maxY;
        _title = AnalytoolLocalization.instance.Get(title);
        _titleValue = AnalytoolLocalization.instance.Get(titleValue);
        _logoName = AnalytoolLocalization.instance.Get(logoName);
        _xName = AnalytoolLocalization.instance.Get(xName);
        _yName = AnalytoolLocalization.instance.Get(yName);
        _isDateTimeX = isDateTimeX;
        _showSubTextFraction = showSubTextFraction;

        graphHeight = graph.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// Only used when `isDateTimeX` was passed to `init`. Date labels and `recordInput` measure
    /// days from these bounds.
    /// </summary>
    public void setDateTime(DateTime minDateTimeX, DateTime maxDateTimeX)
    {
        _minDateTimeX = minDateTimeX;
        _maxDateTimeX = maxDateTimeX;
    }

    /// <summary>
    /// Rebuilds the chart from the stored data and the current lerp fractions, so it can be called
    /// again after `recordInput` moves a bound.
    /// </summary>
    public void construct()
    {
        // `DestroyImmediate` removes the old points now rather than at frame end, so they are gone
        // from `graph` before the new ones are parented there.
        for (int a = 0; a < instanciatePoint.Count; a++)
        {
            DestroyImmediate(instanciatePoint[a]);
        }
        instanciatePoint.Clear();

        // With no data the whole chart is hidden instead of drawing empty axes.
        if (_coordinate.Count > 0)
        {
            if (!string.IsNullOrEmpty(graphExplication))
            {
                graphNoteOpener.SetActive(true);
                graphNote.text = graphExplication;
            }

            // Works on a copy because `reduceGraph` clears and refills the list it is given, which
            // would otherwise overwrite `_coordinate`.
            List<Vector2> newCoord = new List<Vector2>();
            newCoord.AddRange(_coordinate);

            if (use3DCoordinates)
            {
                // The value lists are copied too, because reduceGraph merges stacks in place and
                // coordinate3D must stay as stored for the next construct.
                usedcoordinate3D = new Dictionary<float, List<Vector2>>();
                foreach (KeyValuePair<float, List<Vector2>> key in coordinate3D)
                {
                    usedcoordinate3D.Add(key.Key, new List<Vector2>(key.Value));
                }
            }

            // The X bounds passed here are integers: the lower one is truncated and the upper one
            // rounded by adding 0.5. Example: range 0 to 99 with lerps 0.1 and 0.9 gives 9.9 → 9
            // and 89.1 → 89.
            if (reduceGraphTo > 0)
            {
                newCoord = reduceGraph(newCoord, (int)(Mathf.Lerp(_minX, _maxX, lerpMinX)), (int)(Mathf.Lerp(_minX, _maxX, lerpMaxX) + 0.5f), reduceGraphTo);
                // `ADDITION` sums pairs and can exceed the old maximum, so `_maxY` is reset to the
                // largest reduced y. The field keeps this value for later calls and for
                // `recordInput`.
                _maxY = newCoord.Max(c => c.y);
            }

            // On a date axis the X texts come from the date bounds shifted by the stored day
            // offsets, otherwise from the lerped numbers. The Y texts always come from the lerped
            // Y range.
            constructGraph(newCoord, Mathf.Lerp(_minX, _maxX, lerpMinX), Mathf.Lerp(_minX, _maxX, lerpMaxX), Mathf.Lerp(_minY, _maxY, lerpMinY), Mathf.Lerp(_minY, _maxY, lerpMaxY),
                _title, _titleValue, _logoName, _xName, _yName, _isDateTimeX ? _minDateTimeX.AddDays(lerpAddTotalDays).ToShortDateString() : parseToFloatint(Mathf.Lerp(_minX, _maxX, lerpMinX)),
                _isDateTimeX ? _maxDateTimeX.AddDays(-lerpRemoveTotalDays).ToShortDateString() : parseToFloatint(Mathf.Lerp(_minX, _maxX, lerpMaxX)),
                parseToFloatint(Mathf.Lerp(_minY, _maxY, lerpMinY)), parseToFloatint(Mathf.Lerp(_minY, _maxY, lerpMaxY)));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the labels, then spawns one point for each coordinate inside [minX, maxX], scaled
    /// between minY and maxY.
    /// </summary>
    private void constructGraph(List<Vector2> coordinate, float minX, float maxX, float minY, float maxY, string title, string titleValue, string logoName, string xName, string yName, string textMinX, string textMaxX, string textMinY, string textMaxY)
    {
        labelMinX.SetValue(dontDisplayX ? "Min" : textMinX);
        labelMaxX.SetValue(dontDisplayX ? "Max" : textMaxX);
        labelMinY.SetValue(textMinY);
        labelMaxY.SetValue(textMaxY);
        labelTitle.text = title;
        labelSubTitle.text = titleValue;
        logo.sprite = GUIContentManager.instance.getSprite(logoName);
        if (logo.sprite == null)
        {
            logo.gameObject.SetActive(false);
        }
        labelDescX.text = xName;
        labelDescY.text = yName;

        // CSV layout for one chart: a blank line, the title and a blank line. Then, per point, its
        // y is written as a column and its x cached; the cache is applied after the loop and a
        // final blank line follows.
        if (recordCSV)
        {
            CSVManager.instance.skipLine();
            CSVManager.instance.writeColomn(title);
            CSVManager.instance.skipLine();
        }

        // An upper X below 1 is raised to 1 before filtering.
        if (maxX < 1f)
        {
            maxX = 1f;
        }

        List<Vector2> sortedCoordinate = new List<Vector2>();
        sortedCoordinate.AddRange(coordinate);
        sortedCoordinate.RemoveAll(c => c.x < minX || c.x > maxX);

        // Unless fixed, the top of the Y axis shrinks to the tallest visible value but stays
        // within [minY, maxY]; with no visible points, 1 is clamped instead. Example: range 0 to
        // 100 with tallest visible 42 gives 42, also written to `labelMaxY`.
        if (!maxYIsFixed)
        {
            maxY = Mathf.Clamp(sortedCoordinate.Count > 0 ? sortedCoordinate.Max(c => c.y) : 1f, minY, maxY);
            labelMaxY.SetValue(parseToFloatint(maxY));
        }

        if (sortedCoordinate.Count > 0
            && maxX > 0f)
        {
            // Every forFraction-th point gets an X sub-label. Example: 10 visible points with
            // `_showSubTextFraction` 2 give ceil(10 / 3) = 4, and only index 4 qualifies, since 8
            // is not below 10 - 3 = 7. With `_showSubTextFraction` 0 no point is labeled.
            int forFraction = Mathf.CeilToInt((float)sortedCoordinate.Count / (float)(_showSubTextFraction + 1));
            Dictionary<float, int> colorValCoord = new Dictionary<float, int>();
            // Each distinct z across all stacks gets a palette index in ascending z order, so a
            // given z has the same color in every bar. Example: z values 5, 2, 9 become 2 → 0, 5 →
            // 1, 9 → 2.
            if (use3DCoordinates)
            {
                List<float> res = new List<float>();
                foreach (KeyValuePair<float, List<Vector2>> key in usedcoordinate3D)
                {
                    foreach (Vector2 val in key.Value)
                    {
                        if (!res.Contains(val.x))
                        {
                            res.Add(val.x);
                        }
                    }
                }
                res = res.OrderBy(c => c).ToList();
                foreach (float key in res)
                {
                    if (colorValCoord.Count == 0)
                    {
                        colorValCoord.Add(key, 0);
                    }
                    else
                    {
                        colorValCoord.Add(key, (colorValCoord.Last().Value + 1) % colorCoord3D.Length);
                    }
                }
            }

            int pointIndex = 0;
            foreach (Vector2 coord in sortedCoordinate)
            {
                GameObject go = Instantiate(graphPoint, graphPoint.transform.position, graphPoint.transform.rotation) as GameObject;
                go.transform.SetParent(graph.transform);
                go.transform.localScale = Vector3.one;
                instanciatePoint.Add(go);
                AnalyticsGraphicPoint graphicPoint = go.GetComponent<AnalyticsGraphicPoint>();

                bool subVal = false;
                // forFraction 1 means there are no more points than labels wanted, so every point
                // except the first and last is labeled.
                if (forFraction > 1)
                {
                    if (pointIndex > 0
                        && pointIndex < sortedCoordinate.Count - (forFraction - 1)
                        && pointIndex % forFraction == 0)
                    {
                        subVal = true;
                    }
                }
                else if (forFraction == 1)
                {
                    if (pointIndex > 0
                        && pointIndex < sortedCoordinate.Count - 1)
                    {
                        subVal = true;
                    }
                }

                // Custom palettes replace the point's own defaults only when they are non-empty.
                if (colors != null
                    && colors.Length > 0)
                {
                    graphicPoint.colors = colors;
                }
                if (negativeColors != null
                    && negativeColors.Length > 0)
                {
                    graphicPoint.negativeColors = negativeColors;
                }

                // posRatioX is the point's place between the rounded X bounds and is used only to
                // interpolate its X text. Example: bounds 0 and 10 with x 5 give 0.5.
                float posRatioX = ((coord.x - round(minX)) / (round(maxX) - round(minX)));
                // cRatioY keeps the sign of y and scales its magnitude from minY to maxY, with the
                // span held at 0.001 or more. Example: minY 0, maxY 50 and y -25 give -0.5, which
                // makes `setValues` use `negativeColors`.
                float cRatioY = (coord.y >= 0f ? 1f : -1f) * (Mathf.Abs(coord.y) - minY) / Mathf.Clamp(maxY - minY, 0.001f, Mathf.Infinity);

                string textX = dontDisplayX ? "N/A" : lerpString("X", labelMinX.standardValue, labelMaxX.standardValue, posRatioX);
                string textY = coord.y.ToString();

                if (recordCSV)
                {
                    CSVManager.instance.writeColomn(textY);
                    CSVManager.instance.writeCacheColomn(textX);
                }

                if (use3DCoordinates)
                {
                    int gi = 0;
                    float cRatioSubY = 0f;
                    // Segments are stacked: each gets its count over maxY as height and the sum of
                    // the earlier heights as offset, and only the final one is flagged last.
                    // Example: maxY 10 with counts 2 and 3 gives heights 0.2 and 0.3 at offsets 0
                    // and 0.2.
                    foreach (Vector2 coord3D in usedcoordinate3D[coord.x])
                    {
                        gi++;
                        graphicPoint.AddNew3DPoint(coord3D.y / maxY, cRatioSubY, graphHeight, colorCoord3D[colorValCoord[coord3D.x]], textX, textY, gi == usedcoordinate3D[coord.x].Count, 
                            parseToFloatint(coord3D.x), parseToFloatint(coord3D.y), xName, yName);
                        cRatioSubY += coord3D.y / maxY;
                    }
                    // An x with an empty stack still gets one zero-height segment, so its bar and
                    // hover texts exist.
                    if (gi == 0)
                    {
                        graphicPoint.AddNew3DPoint(0f, 0f, graphHeight, colorCoord3D[0], textX, textY, true, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                }
                else
                {
                    graphicPoint.setValues(cRatioY, graphHeight, textX, textY, xName, yName);
                }
                if (subVal
                    && !dontDisplayX)
                {
                    graphicPoint.showSubValue(textX);
                }

                go.SetActive(true);
                pointIndex++;
            }
            if (recordCSV)
            {
                CSVManager.instance.applyCacheColomn(true);
            }
        }
        if (recordCSV)
        {
            CSVManager.instance.skipLine();
        }
    }

    /// <summary>
    /// Adds 0.5 and truncates toward zero, so 2.5 gives 3 and -1.7 gives -1.
    /// </summary>
    public int round(float val)
    {
        return (int)(val + 0.5f);
    }

    /// <summary>
    /// Formats with three decimals and drops them when they are all zero. Example: 4 gives "4",
    /// while 2.5 keeps its three decimals.
    /// </summary>
    public string parseToFloatint(float val)
    {
        string value = val.ToString("0.000");
        if (value.Contains(".000"))
        {
            return ((int)val).ToString("0");
        }
        return value;
    }

    /// <summary>
    /// Turns a bound typed by the user (nameEntry MinX, MaxX, MinY or MaxY) into a new lerp
    /// fraction and returns the text to show for it. The chart changes only on the next
    /// `construct`. Returns an empty string when the entry does not parse, the name is unknown, or
    /// the new bound would reach or cross the opposite one.
    /// </summary>
    public string recordInput(string nameEntry, string entry)
    {
        // On a date axis any name containing X is read as a date; Y names and numeric X axes are
        // read as floats.
        if (nameEntry.Contains('X') && _isDateTimeX)
        {
            DateTime value = new DateTime();
            if (DateTime.TryParse(entry, out value))
            {
                if (nameEntry.Equals("MinX"))
                {
                    // Days from the first date over the whole span. Example: a 100-day span and a
                    // date 25 days in give 0.25. A date before the start snaps to 0 with no day
                    // offset.
                    float newLerp = (float)((value - _minDateTimeX).TotalDays / (_maxDateTimeX - _minDateTimeX).TotalDays);
                    if (newLerp < lerpMaxX)
                    {
                        if (newLerp < 0f)
                        {
                            lerpMinX = 0f;
                            lerpAddTotalDays = 0d;
                            return _minDateTimeX.ToShortDateString();
                        }
                        lerpMinX = newLerp;
                        lerpAddTotalDays = (value - _minDateTimeX).TotalDays;
                        return _minDateTimeX.AddDays(lerpAddTotalDays).ToShortDateString();
                    }
                }
                else if (nameEntry.Equals("MaxX"))
                {
                    // One minus the days cut from the end, which equals the same ratio measured
                    // from the start; a date past the end snaps to 1.
                    float newLerp = 1f - (float)((_maxDateTimeX - value).TotalDays / (_maxDateTimeX - _minDateTimeX).TotalDays);
                    if (newLerp > lerpMinX)
                    {
                        if (newLerp > 1f)
                        {
                            lerpMaxX = 1f;
                            lerpRemoveTotalDays = 0d;
                            return _maxDateTimeX.ToShortDateString();
                        }
                        lerpMaxX = newLerp;
                        lerpRemoveTotalDays = (_maxDateTimeX - value).TotalDays;
                        return _maxDateTimeX.AddDays(-lerpRemoveTotalDays).ToShortDateString();
                    }
                }
            }
        }
        else
        {
            float value = 0f;
            if (float.TryParse(entry, out value))
            {
                if (nameEntry.Equals("MinX"))
                {
                    // Example: `_minX` 0, `_maxX` 200 and entry 50 give 0.25, accepted only while
                    // below `lerpMaxX`. The returned text is the lerped value, here 50.
                    float newLerp = (value - _minX) / (_maxX - _minX);
                    if (newLerp < lerpMaxX)
                    {
                        if (newLerp < 0f)
                        {
                            lerpMinX = 0f;
                            return parseToFloatint(_minX);
                        }
                        lerpMinX = newLerp;
                        return parseToFloatint(Mathf.Lerp(_minX, _maxX, lerpMinX));
                    }
                }
                else if (nameEntry.Equals("MaxX"))
                {
                    float newLerp = 1f - (_maxX - value) / (_maxX - _minX);
                    if (newLerp > lerpMinX)
                    {
                        if (newLerp > 1f)
                        {
                            lerpMaxX = 1f;
                            return parseToFloatint(_maxX);
                        }
                        lerpMaxX = newLerp;
                        return parseToFloatint(Mathf.Lerp(_minX, _maxX, lerpMaxX));
                    }
                }
                else if (nameEntry.Equals("MinY"))
                {
                    // The Y bounds are measured against the current `_maxY`, which `construct` may
                    // have replaced after a reduction.
                    float newLerp = (value - _minY) / (_maxY - _minY);
                    if (newLerp < lerpMaxY)
                    {
                        if (newLerp < 0f)
                        {
                            lerpMinY = 0f;
                            return parseToFloatint(_minY);
                        }
                        lerpMinY = newLerp;
                        return parseToFloatint(Mathf.Lerp(_minY, _maxY, lerpMinY));
                    }
                }
                else if (nameEntry.Equals("MaxY"))
                {
                    float newLerp = 1f - (_maxY - value) / (_maxY - _minY);
                    if (newLerp > lerpMinY)
                    {
                        if (newLerp > 1f)
                        {
                            lerpMaxY = 1f;
                            return parseToFloatint(_maxY);
                        }
                        lerpMaxY = newLerp;
                        return parseToFloatint(Mathf.Lerp(_minY, _maxY, lerpMaxY));
                    }
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Interpolates between two label texts at ratio. Both texts must parse as dates or floats,
    /// because Parse throws otherwise. Example: "0" and "10" at 0.5 give "5".
    /// </summary>
    public string lerpString(string nameEntry, string textEntryMin, string textEntryMax, float ratio)
    {
        if (nameEntry.Contains('X') && _isDateTimeX)
        {
            DateTime valueMin = DateTime.Parse(textEntryMin);
            DateTime valueMax = DateTime.Parse(textEntryMax);
            double totalDays = (valueMax - valueMin).TotalDays * ratio;

            return valueMin.AddDays(totalDays).ToShortDateString();
        }
        else
        {
            float valueMin = float.Parse(textEntryMin);
            float valueMax = float.Parse(textEntryMax);

            return parseToFloatint(Mathf.Lerp(valueMin, valueMax, ratio));
        }
    }

    /// <summary>
    /// Halves the whole list, keeping even indices, until no more than max points lie in [minX,
    /// maxX]; each kept point is merged with the next one according to `reduceGraphMethod`. Points
    /// outside the frame are halved too, though only in-frame ones are counted, and the list passed
    /// in is cleared and refilled. Example: 10 in-frame points with max 4 go to 5, then 3; with
    /// `ADDITION` the first y becomes y0+y1+y2+y3.
    /// </summary>
    public List<Vector2> reduceGraph(List<Vector2> graph, int minX, int maxX, int max)
    {
        int nbElementsInFrame = graph.Count(c => c.x >= minX && c.x <= maxX);
        if (nbElementsInFrame <= max)
        {
            return graph;
        }
        else
        {
            List<Vector2> newGraph = new List<Vector2>();
            while (graph.Count(c => c.x >= minX && c.x <= maxX) > max)
            {
                newGraph.Clear();
                for (int a = 0; a < graph.Count; a++)
                {
                    // In an odd-length list the last point is kept unmerged.
                    if (a % 2 == 0)
                    {
                        Vector2 newVect = graph[a];
                        switch (reduceGraphMethod)
                        {
                            case GraphReductionMethod.SKIP:
                                break;
                            case GraphReductionMethod.ADDITION:
                                newVect.y = a < graph.Count - 1 ? graph[a + 1].y + graph[a].y : graph[a].y; // we add the next and the current value
                                // Stacks merge into the even point's list: matching z entries are
                                // combined and removed from the odd point's list, the rest are
                                // moved over, and the list is re-sorted by z. `Find` returns a
                                // zero vector when nothing matches, which the sqrMagnitude test
                                // detects. The odd point's x must also be a key.
                                if (use3DCoordinates
                                    && a < graph.Count - 1)
                                {
                                    for (int g = 0; g < usedcoordinate3D[graph[a].x].Count; g++)
                                    {
                                        Vector2 g1 = usedcoordinate3D[graph[a + 1].x].Find(c => c.x == usedcoordinate3D[graph[a].x][g].x);
                                        if (g1.sqrMagnitude > 0f)
                                        {
                                            Vector2 g2 = usedcoordinate3D[graph[a].x][g];
                                            g2.y += g1.y; // we add the next and the current value
                                            usedcoordinate3D[graph[a].x][g] = g2;
                                            usedcoordinate3D[graph[a + 1].x].RemoveAll(c => c.x == usedcoordinate3D[graph[a].x][g].x);
                                        }
                                    }
                                    for (int g = 0; g < usedcoordinate3D[graph[a + 1].x].Count; g++)
                                    {
                                        usedcoordinate3D[graph[a].x].Add(usedcoordinate3D[graph[a + 1].x][g]);
                                    }
                                    usedcoordinate3D[graph[a].x] = usedcoordinate3D[graph[a].x].OrderBy(c => c.x).ToList();
                                }
                                break;
                            case GraphReductionMethod.AVERAGE:
                                newVect.y = a < graph.Count - 1 ? ((graph[a + 1].y + graph[a].y) / 2) : graph[a].y; // we average the next and the current value
                                if (use3DCoordinates
                                    && a < graph.Count - 1)
                                {
                                    for (int g = 0; g < usedcoordinate3D[graph[a].x].Count; g++)
                                    {
                                        Vector2 g1 = usedcoordinate3D[graph[a + 1].x].Find(c => c.x == usedcoordinate3D[graph[a].x][g].x);
                                        if (g1.sqrMagnitude > 0f)
                                        {
                                            Vector2 g2 = usedcoordinate3D[graph[a].x][g];
                                            g2.y += g1.y;
                                            g2.y *= 0.5f; // we average the next and the current value
                                            usedcoordinate3D[graph[a].x][g] = g2;
                                            usedcoordinate3D[graph[a + 1].x].RemoveAll(c => c.x == usedcoordinate3D[graph[a].x][g].x);
                                        }
                                    }
                                    // Entries only the odd point had are halved, as if averaged
                                    // with a zero count.
                                    for (int g = 0; g < usedcoordinate3D[graph[a + 1].x].Count; g++)
                                    {
                                        Vector2 g1 = usedcoordinate3D[graph[a + 1].x][g];
                                        g1.y *= 0.5f; // we average the next and the current value
                                        usedcoordinate3D[graph[a].x].Add(g1);
                                    }
                                    usedcoordinate3D[graph[a].x] = usedcoordinate3D[graph[a].x].OrderBy(c => c.x).ToList();
                                }
                                break;
                        }
                        newGraph.Add(newVect);
                    }
                }
                graph.Clear();
                graph.AddRange(newGraph);
            }
        }
        return graph;
    }
}
