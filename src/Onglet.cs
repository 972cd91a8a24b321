using UnityEngine;

/// <summary>
/// One tab of an OngletsManager: its id, the panel it shows (controlledObject), where that
/// panel's content goes (contentRoot), and its highlight (imageShow), on while the tab is selected.
/// </summary>
public class Onglet : MonoBehaviour
{
	public string id;
	public GameObject controlledObject;
	public GameObject contentRoot;
	public GameObject imageShow;

	public void setSelected(bool selected)
	{
		controlledObject.SetActive(selected);
		imageShow.SetActive(selected);
	}
}
