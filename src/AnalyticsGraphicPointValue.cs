/*
 * A single bar segment. `setValues` sizes and tints it and fills its hover note, which
 * `OnPointerEnter` and `OnPointerExit` show and hide.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnalyticsGraphicPointValue : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image foreground;
    public GameObject note;
    public Text textXLabel, textYLabel, textX3DLabel, textY3DLabel;

    public void OnPointerEnter(PointerEventData eventData)
    {
        note.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        note.SetActive(false);
    }
    public void setValues(float y, float cumulativeY, float _graphHeight, Color color, string textX, string textY, bool isLast = true, string textX3D = "", string textY3D = "", string labelX = "", string labelY = "")
    {
        // Keeps the foreground's own alpha and takes only the hue.
        color.a = foreground.color.a;
        foreground.color = color;
        y = Mathf.Abs(y);
        // The last segment of a stack takes all the height left above the earlier ones, (1 -
        // cumulativeY) times the graph height. Other segments take their own height, capped at the
        // full graph.
        if (isLast)
        {
            GetComponent<LayoutElement>().preferredHeight = (1f - cumulativeY) * _graphHeight;
        }
        else
        {
            GetComponent<LayoutElement>().preferredHeight = Mathf.Min(y, 1f) * _graphHeight;
        }
        foreground.rectTransform.sizeDelta = new Vector2(0f, Mathf.Min(y, 1f) * _graphHeight);
        textXLabel.text = (string.IsNullOrEmpty(labelX) ? "X" : labelX) + " : " + textX;
        textYLabel.text = (string.IsNullOrEmpty(labelY) ? "Y" : labelY) + ": " + textY;
        textX3DLabel.text = string.Empty;
        textY3DLabel.text = string.Empty;
        // Z and Count lines appear only when both 3D texts are given.
        if (!string.IsNullOrEmpty(textX3D)
            && !string.IsNullOrEmpty(textY3D))
        {
            textX3DLabel.text = "Z : " + textX3D;
            textY3DLabel.text = "Count : " + textY3D;
        }
        note.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, (_graphHeight * (1f - cumulativeY)) + 20f);
    }
}
