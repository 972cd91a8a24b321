using UnityEngine;

/// <summary>
/// The resources bar of the island; it exists only while the island is shown.
/// </summary>
public class ResourcesGUI : MonoBehaviour
{
	public static ResourcesGUI instance;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}
}
