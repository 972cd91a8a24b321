using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the changes a building upgrade brings: an icon and a text.
/// </summary>
public class DefaultModification : MonoBehaviour
{
	public Image icon;
	public Text text;
}
