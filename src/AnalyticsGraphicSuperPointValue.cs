/*
 * Shows a note while the pointer is over this object and hides it when the pointer leaves.
 * AddTextValue adds text lines to that note from a prefab, appending the value in a given color
 * through a rich-text tag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class AnalyticsGraphicSuperPointValue : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	public GameObject note;
	public GameObject textValuePrefab;

	public void OnPointerEnter(PointerEventData eventData) {
		note.SetActive (true);
	}

	public void OnPointerExit(PointerEventData eventData) {
		note.SetActive (false);
	}

	public void AddTextValue(string title, string value, Color valueColor, int fontSize = 20) {
		GameObject newGO = (GameObject)Instantiate (textValuePrefab);
		newGO.transform.SetParent (note.transform, false);
		newGO.SetActive (true);

		var currentText = newGO.GetComponent<Text> ();
		// ToHtmlStringRGBA gives eight hex digits, so the tag carries alpha too; an empty value
		// leaves only the title.
		currentText.text = title + (String.IsNullOrEmpty(value) ? String.Empty : " : <color=#" + ColorUtility.ToHtmlStringRGBA(valueColor) + ">" + value + "</color>");
		currentText.fontSize = fontSize;
	}
}
