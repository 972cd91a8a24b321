using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the HUD managers (HUD canvases) of the loaded scene, found by their object's name, so that
/// the HUD masters of boats and buildings can put their HUD under the right one.
/// </summary>
public class GlobalHUDManager : MonoBehaviour
{
	public static GlobalHUDManager instance;

	public List<HUDManager> managers = new List<HUDManager>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// A HUD manager tells it is there. Managers destroyed with an earlier scene are dropped.
	/// </summary>
	public void isAvailable(HUDManager manager)
	{
		managers.RemoveAll(m => m == null);
		if (!managers.Contains(manager)) {
			managers.Add(manager);
		}
	}

	/// <summary>
	/// Hides every HUD (to lighten the screen), or shows them again.
	/// </summary>
	public void optimise(bool hide)
	{
		managers.RemoveAll(m => m == null);
		foreach (HUDManager manager in managers) {
			manager.hiddenByOptimizer = hide;
			manager.canvasGroup.alpha = hide ? 0f : 1f;
		}
	}

	/// <summary>
	/// The HUD manager whose object is named managerName, or null when none is loaded.
	/// </summary>
	public HUDManager getManager(string managerName)
	{
		managers.RemoveAll(m => m == null);
		return managers.Find(m => m.name == managerName);
	}
}
