/*
 * Creates a HUD element from a prefab under a HUDManager's root and connects its follower, rescale
 * and slave components to that manager and to hudAnchor. The manager is assigned directly or
 * looked up by managerName in Awake. When autoInstance is off, other code has to call instanceHUD.
 */
using UnityEngine;

public class HUDMaster46 : MonoBehaviour {

	public GameObject HUDPrefab;
	public Transform hudAnchor;
	public HUDManager manager;
	public string managerName;
	private GameObject HUDinst;
	public HudSlave hudSlave;
	private bool alreadyInstantiate;
	public bool destroySlaveOnDestroy;
	public bool autoInstance = true;


	void Awake() {
		// The lookup runs only when no manager is assigned and a name is set.
		if (manager == null && !string.IsNullOrEmpty(managerName))
			manager = GlobalHUDManager.instance.getManager (managerName);

		if(autoInstance) {
			instanceHUD ();
		}

		alreadyInstantiate = true;
	}

	void OnLevelWasLoaded()
	{
		// After a level whose name contains Game loads, a master that is not auto-instanced and
		// has no manager runs Awake again to look the manager up; because autoInstance is false,
		// no HUD is created there.
		if (AssetBundleLoader.instance.loadedLevelName.Contains ("Game") && manager == null && !autoInstance && alreadyInstantiate) {
			Awake ();
		}
	}

	public void destroyHUDinst() {
		if (HUDinst != null) {
			Destroy (HUDinst);
		}
	}

	void OnDestroy() {
		if (destroySlaveOnDestroy && HUDinst != null) {
			destroyHUDinst ();
		}
	}

	public GameObject instanceHUD() {
		if (HUDPrefab != null && manager != null) {
			// Creates nothing and returns null unless both the prefab and the manager are set.
			// Each call creates a new instance and replaces HUDinst.
			HUDinst = Instantiate (HUDPrefab);
			HUDinst.transform.SetParent (manager.HUDRoot);
			HUDinst.transform.localScale = Vector3.one;
			HUDinst.transform.localPosition = Vector3.up*20000;

			this.hudSlave = HUDinst.GetComponent<HudSlave> ();
			if(hudSlave != null)
				hudSlave.hudMaster46 = this;
			
			FollowObject46 fo46 = HUDinst.GetComponent<FollowObject46> ();
			// The follower is connected only when an anchor exists.
			if (fo46 != null && this.hudAnchor != null) {
				fo46.gameCamera = manager.gameCamera;
				fo46.canvas = manager.rootFollowing;
				fo46.followed = this.hudAnchor;
			}

			RescaleWithZoom rwz = HUDinst.GetComponent<RescaleWithZoom> ();
			if(rwz != null) {
				rwz.zoom = manager.gameZoom;
			}

			return HUDinst;
		}

		return null;
	}

	public GameObject getHUDInst() {
		return HUDinst;
	}

}
