using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI element manager. Each element (popup, board, dialog) is a prefab of uiElements, found by
/// its name: displaying one instantiates it under uiRoot, named without "(Clone)" so that a popup
/// can hide itself with gameObject.name; hiding it destroys it, so its Start and OnDestroy run on
/// every opening and closing. An element shown with stockElement is stacked on the element that was
/// on top: that one stays open beneath it as its parent, and is closed with it when the child is
/// hidden with closeParent.
/// </summary>
public class GUIManager : MonoBehaviour
{
	public static GUIManager instance;

	public List<GameObject> uiElements = new List<GameObject>();
	public Transform uiRoot;

	// The element that shows an NPC talking; its first Text gets the line, its Image named
	// npcImageName the NPC, its child named backgroundName (the dark backdrop) shows when modal.
	public string npcDialogElement = "NPCDialogPopup";
	public string npcImageName = "NPC";
	public string backgroundName = "Background";

	// Time left to an element's "close" animation before it is destroyed.
	public float closeAnimationTime = 0.3f;

	// The open elements, the last one on top.
	public List<GameObject> currentElements = new List<GameObject>();

	private Dictionary<GameObject, GameObject> parents = new Dictionary<GameObject, GameObject>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	void LateUpdate()
	{
		forgetDestroyed();
	}

	// The popups of a level do not outlive it.
	void OnLevelWasLoaded()
	{
		clearUI();
	}

	/// <summary>
	/// Shows the element and returns it. An element of that name that was deactivated while open is
	/// activated again and brought to the top; otherwise a new one is made, even when another of that
	/// name is open (AlliancePopup opens a second AlliancePopup). The caller fills its fields before
	/// its Start, on the next frame.
	/// </summary>
	public GameObject displayUIElement(string elementName, bool stockElement = false, bool animate = false)
	{
		forgetDestroyed();

		GameObject parent = null;
		if (stockElement && currentElements.Count > 0) {
			parent = currentElements[currentElements.Count - 1];
		}

		GameObject element = currentElements.Find(c => c.name == elementName && !c.activeSelf);
		if (element != null) {
			currentElements.Remove(element);
			element.SetActive(true);
		} else {
			GameObject prefab = uiElements.Find(c => c != null && c.name == elementName);
			if (prefab == null) {
				Debug.LogError("No UI element named " + elementName);
				return null;
			}
			element = Instantiate(prefab, uiRoot, false);
			element.name = elementName;
			element.SetActive(true);
		}

		element.transform.SetAsLastSibling();
		currentElements.Add(element);
		if (parent != null && parent != element) {
			parents[element] = parent;
		}

		if (animate) {
			Animator animator = element.GetComponent<Animator>();
			if (animator != null) {
				animator.SetTrigger("open");
			}
		}
		return element;
	}

	/// <summary>
	/// Closes the top element of that name; the elements stacked on it stay open. With closeParent the
	/// elements it was stacked on are closed too, down the stack. With animate, an element that has
	/// an Animator plays "close" and is destroyed closeAnimationTime later; it is no longer counted
	/// as displayed from now on.
	/// </summary>
	public void hideUIElement(string elementName, bool closeParent = true, bool animate = true)
	{
		forgetDestroyed();

		GameObject element = currentElements.FindLast(c => c.name == elementName);
		if (element == null) {
			return;
		}

		while (element != null) {
			GameObject parent;
			parents.TryGetValue(element, out parent);
			close(element, animate);
			element = closeParent && parent != null && currentElements.Contains(parent) ? parent : null;
		}
	}

	/// <summary>
	/// Removes the element at once, with no close animation; the elements below it stay open.
	/// </summary>
	public void deleteUIElement(string elementName)
	{
		hideUIElement(elementName, false, false);
	}

	/// <summary>
	/// Closes every open element at once.
	/// </summary>
	public void clearUI()
	{
		foreach (GameObject element in currentElements) {
			if (element != null) {
				Destroy(element);
			}
		}
		currentElements.Clear();
		parents.Clear();
	}

	public bool isUIDisplayed(string elementName)
	{
		forgetDestroyed();
		return currentElements.Exists(c => c.name == elementName);
	}

	/// <summary>
	/// Shows an NPC saying an already localized text, in the npcDialogElement element. modal shows
	/// the dialog's backdrop; stockElement and animate are those of displayUIElement. Returns the
	/// dialog, which is closed like any element.
	/// </summary>
	public GameObject displayNPCDialogUILocalized(Sprite npc, string text, bool modal, bool stockElement, bool animate)
	{
		GameObject dialog = displayUIElement(npcDialogElement, stockElement, animate);
		if (dialog == null) {
			return null;
		}

		Text line = dialog.GetComponentInChildren<Text>(true);
		if (line != null) {
			line.text = text;
		}

		foreach (Image image in dialog.GetComponentsInChildren<Image>(true)) {
			if (image.name == npcImageName) {
				image.sprite = npc;
			}
		}

		Transform background = dialog.transform.Find(backgroundName);
		if (background != null) {
			background.gameObject.SetActive(modal);
		}
		return dialog;
	}

	private void close(GameObject element, bool animate)
	{
		currentElements.Remove(element);
		parents.Remove(element);

		// What was stacked on it stays open, on nothing now: a popup may open another (the diamond
		// shop when diamonds are missing) and close itself.
		foreach (KeyValuePair<GameObject, GameObject> pair in new List<KeyValuePair<GameObject, GameObject>>(parents)) {
			if (pair.Value == element) {
				parents.Remove(pair.Key);
			}
		}

		Animator animator = animate ? element.GetComponent<Animator>() : null;
		if (animator != null && element.activeInHierarchy) {
			animator.SetTrigger("close");
			Destroy(element, closeAnimationTime);
		} else {
			Destroy(element);
		}
	}

	// Elements destroyed by other means (a level load, a popup destroying itself) are dropped.
	private void forgetDestroyed()
	{
		currentElements.RemoveAll(c => c == null);
		List<GameObject> dead = new List<GameObject>();
		foreach (KeyValuePair<GameObject, GameObject> pair in parents) {
			if (pair.Key == null || pair.Value == null) {
				dead.Add(pair.Key);
			}
		}
		foreach (GameObject key in dead) {
			parents.Remove(key);
		}
	}
}
