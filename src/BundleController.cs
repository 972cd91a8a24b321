/*
 * Shows the time left on the player's current shop bundle, computed from the bundle's start plus
 * its duration against server time. It refreshes when enabled and then every refreshPeriod
 * seconds. When time runs out, completeDate decides whether the BundlePopup element or only this
 * object is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BundleController : MonoBehaviour {

    public Text label;
    private DateTime endDate;

    public bool completeDate = false;

    private float lastRefresh;
    public float refreshPeriod = 10.0f;

	// Use this for initialization
	void Start () {
        // Starting far in the past makes the first Update refresh at once.
        lastRefresh = -1000f;
	}

    void OnEnable() {
        if (Player.instance.userData.currentShopBundle == null) {
            gameObject.SetActive(false);
            return;
        }
        // With no current bundle, the object turns itself off instead of counting.
        endDate = Player.instance.userData.currentBundleStarted.AddSeconds(Player.instance.userData.currentShopBundle.duration);
        refreshBundleDisplay();
    }

    public void refreshBundleDisplay() {
        double timeLeft = (endDate - Player.instance.getServerTime()).TotalSeconds;
        if (timeLeft <= 0) {
            if (completeDate) {
                GUIManager.instance.hideUIElement("BundlePopup");
            } else {
                gameObject.SetActive(false);
            }
        } else {
            if (completeDate) {
                label.text = TimeFormatter.formatTimeTruncated(timeLeft, true, true, true, true);
            } else {
                // The longer the time left, the coarser the label: a day or more passes only the
                // first flag, an hour or more the first two, and under an hour the first three.
                if (timeLeft >= 86400) {
                    label.text = TimeFormatter.formatTimeTruncated(timeLeft, true, false, false, false);
                } else if (timeLeft >= 3600) {
                    label.text = TimeFormatter.formatTimeTruncated(timeLeft, true, true, false, false);
                } else {
                    label.text = TimeFormatter.formatTimeTruncated(timeLeft, true, true, true, false);
                }

                // If formatting leaves nothing, one short minute is shown.
                if (string.IsNullOrEmpty(label.text)) {
                    label.text = "1"+GameLocalization.instance.Get("minuteShort");
                }
            }
            label.text = label.text.Trim();
        }
    }

	// Update is called once per frame
	void Update () {
        if (Time.time > lastRefresh + refreshPeriod) {
            tickTimer();
            lastRefresh = Time.time;
        }
	}

    public void tickTimer() {
        refreshBundleDisplay();
    }
}
