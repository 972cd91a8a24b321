using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One changelog entry of the options menu: its index, icon, title and text.
/// </summary>
public class NewsBlock : MonoBehaviour
{
	public int indexNews;
	public Image icon;
	public Text title;
	public Text description;

	public void setText(string titleText, string descriptionText)
	{
		title.text = titleText;
		description.text = descriptionText;
	}
}
