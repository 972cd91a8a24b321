/*
 * Registers with GlobalHUDManager in Awake and keeps its HUD canvas invisible until island
 * properties are ready, then plays the AppearLegacy animation. With debug set, or with the
 * properties already ready, it is shown at once.
 */
using UnityEngine;

public class HUDManager : MonoBehaviour {

	public Camera gameCamera;
	public CameraZooming gameZoom;
	public CanvasGroup canvasGroup;
	public RectTransform rootFollowing;
	public new Animation animation;
	public Transform HUDRoot;
	public bool debug;

	public bool hiddenByOptimizer;

	void Awake() {
		GlobalHUDManager.instance.isAvailable (this);
	}

	void Start() {
		if(!ServerManager.instance.islandPropertiesReady && !debug) {
			canvasGroup.alpha = 0;

			Events.instance.IslandPropertiesReadyEvent += new Events.IslandPropertiesReadyHandler(onIslandPropertiesReady);
		} else {
			canvasGroup.alpha = 1;
		}
	}

	void OnDestroy() {
		Events.instance.IslandPropertiesReadyEvent -= new Events.IslandPropertiesReadyHandler(onIslandPropertiesReady);
	}

	public void onIslandPropertiesReady() {
		// Unsubscribes itself so the animation plays at most once.
		Events.instance.IslandPropertiesReadyEvent -= new Events.IslandPropertiesReadyHandler(onIslandPropertiesReady);

		animation.Play("AppearLegacy");
	}
}
