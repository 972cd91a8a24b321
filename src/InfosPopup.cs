using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Information popup: an icon, a title and a long description.
/// </summary>
public class InfosPopup : MonoBehaviour
{
	public Image icon;
	public Text title;
	public Text description;

	public void init(Sprite iconSprite, string titleText, string descriptionText)
	{
		icon.sprite = iconSprite;
		title.text = titleText;
		description.text = descriptionText;
	}
}
