/*
 * Controls one tip popup instance built by TipPopupManager. Start notes the creation time; Update
 * closes the tip after timeBeforeClose seconds when that value is positive. After closing, it
 * keeps calling the manager's close once a second and switches to forceClose after three retries.
 */
using UnityEngine;

using UnityEngine.UI;

public class TipPopup : MonoBehaviour {

    public TipPopupManager manager;
    public TipPopupManager.TypeTip type;

    public Text title;
    public Text subTitle;
    public Text subLevel;
    public Text desc;
    public Image cover;

    [HideInInspector]
    public float timeBeforeClose;            // If not positive, no auto close
    private float timeStart;
    [HideInInspector]
    public bool alreadyClosed;
    private float timeClose;
    private int retry;

    public Transform objContener;

    public string uiToOpen;

    void Start()
    {
        timeStart = Time.time;
    }

    // Update is called once per frame
    void Update () {

        // With timeBeforeClose at 5 and a start at t = 10, close runs on the first frame past t =
        // 15.
        if (timeBeforeClose > 0 && !alreadyClosed && Time.time > timeStart + timeBeforeClose)
        {
            // Remove this after X seconds
            close();
        }

        // Closed at t = 10, it retries at about 11, 12 and 13 through manager.close; at about 14
        // retry reaches 4 and forceClose is used.
        if ( alreadyClosed && Time.time > timeClose + 1f)
        {
            retry++;

            timeClose = Time.time;
            if (retry > 3)
            {
                manager.forceClose(this);
            }
            else
            {
                manager.close(this);
            }

        }
    }

    /// <summary>
    /// uiToOpen is opened only outside the tutorial and when no other UI element is being
    /// displayed.
    /// </summary>
    public void closeFromButton()
    {
        // If uiToOpen not empty, display it
        if (uiToOpen != null &&
            uiToOpen != string.Empty &&
            TutorialManager.instance.isInTutorial() == false &&
            GUIManager.instance.currentElements.Count <= 0)
        {
            GUIManager.instance.displayUIElement(uiToOpen, false, true);
        }

        close();
    }

    public void close()
    {
        // The flag makes repeated calls do nothing; timeClose starts the retry clock checked in
        // Update.
        if (alreadyClosed == false)
        {
            alreadyClosed = true;
            manager.close(this);
            timeClose = Time.time;
        }
    }
}
