/*
 * Singleton that builds, shows and removes three kinds of tip popups. Notifications and help tips
 * replace earlier tips of their type and open and close through animators; success banners queue
 * and show one at a time. Tips come from tipList by id, with text from the keys
 * "Tips_<idText>_Title" and "_Desc", or from custom text; queued help ids and custom notifications
 * wait until the "Game" level loads. It also orders full UI popups: late popups by priority slot
 * once loading and server data are ready, and no-conflict popups that wait until nothing else is
 * shown. instanciatePopup tracks every tip clone; pendingSuccessPopup holds banners in display
 * order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TipPopupManager : MonoBehaviour {

    private static TipPopupManager mInst;

    public enum TypeTip
    {
        NOTIFICATION,
        HELP,
        SUCCESS
    }

    /// <summary>
    /// Help tip ids put aside by callHelpTipLater and flushed by displayTipHelpQueue after the Game
    /// level loads.
    /// </summary>
    private List<string> queueID = new List<string>();

    public List<string> idDisplayed;

    private List<TipDescription> tipList;
    /// <summary>
    /// Every tip clone of any type. Type filters read each clone's TipPopup.type, which comes from
    /// the prefab, not from the type passed to createNewTip.
    /// </summary>
    private List<GameObject> instanciatePopup;
    /// <summary>
    /// Success banners in order; only index 0 is active, and later clones stay inactive until they
    /// reach the head.
    /// </summary>
    private List<GameObject> pendingSuccessPopup;

    public GameObject tipNotifObject;
    public GameObject tipHelpObject;
    public GameObject tipSuccessObject;

	public Transform layoutNotif;
	public Transform layoutHelp;
	public Transform layoutSuccess;

	public Animator animatorNotif;
	public Animator animatorHelp;

	public float timeBeforeCloseNotif;
    public float timeBeforeCloseSuccess;

    public GameObject validButtonExemple;
	public GameObject wakeUpButtonExemple;

	public GameObject markExemple1;
	public GameObject markExemple2;

    public GameObject markSymbol;
    public GameObject parkingSymbol;

    private bool alreadyCleared;

    /// <summary>
    /// One-shot permission: while visiting a friend, non-success tips are dropped unless this is
    /// true, and displayPopup resets it after each display that gets through.
    /// </summary>
    public bool okForNextPopupInVisit;

	public static TipPopupManager instance
	{
		get
		{
			return mInst;
		}
	}

	/// <summary>
	/// Only the first instance becomes the singleton.
	/// </summary>
	private void Awake()
	{
		if (mInst == null)
		{
			mInst = this;
		}
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start () {
        // The lists are created here, so tip calls must come after Start; deleteAll checks for
        // null for that reason.
        tipList = new List<TipDescription>();
        instanciatePopup = new List<GameObject>();
        pendingSuccessPopup = new List<GameObject>();

		// Entries built with a GameObject clone it into the popup; the others show a sprite by
		// name. The text key mostly equals the id, except that the two "Cant...Boat" entries use
		// "Error_" keys and "GridIsFullEx" shares the "GridIsFull" text.
		tipList.Add(new TipDescription("WhatIsPins", validButtonExemple, "WhatIsPins"));
		tipList.Add(new TipDescription("WhatIsBubble", wakeUpButtonExemple, "WhatIsBubble"));
		tipList.Add(new TipDescription("RescueBoats", "iconclemency", "RescueBoats"));
		tipList.Add(new TipDescription("RescueWithBuoy", "iconrescue", "RescueWithBuoy"));
        tipList.Add(new TipDescription("CantProduceBoat", "iconcancel", "Error_CantProduceBoat"));
        tipList.Add(new TipDescription("CantRescueBoat", "iconcancel", "Error_CantRescueBoat"));
        tipList.Add(new TipDescription("UpgradeYourShipyard", "iconshipyard", "UpgradeYourShipyard"));
		tipList.Add(new TipDescription("TradeToMarket", "iconmarket", "TradeToMarket"));
        tipList.Add(new TipDescription("UpgradeYourWarehouse", "iconwarehouse", "UpgradeYourWarehouse"));
		tipList.Add(new TipDescription("FirstAttack", "iconlastwish", "FirstAttack"));
        tipList.Add(new TipDescription("LeaderboardWarning", "iconkingshield", "LeaderboardWarning"));
        tipList.Add(new TipDescription("FacebookFriendsInvited", "iconsend", "FacebookFriendsInvited"));
        tipList.Add(new TipDescription("WorldBattleWarning", "iconattention", "WorldBattleWarning"));
        tipList.Add(new TipDescription("UpgradeWarning", "iconupgrade", "UpgradeWarning"));
        tipList.Add(new TipDescription("LostInsurance", "iconassurance", "LostInsurance"));
        tipList.Add(new TipDescription("WhatIsSpot", markExemple1, "WhatIsSpot"));
        tipList.Add(new TipDescription("WhatIsSpot2", markExemple2, "WhatIsSpot2"));
        tipList.Add(new TipDescription("NoFriend", "iconcancel", "NoFriend"));
        tipList.Add(new TipDescription("NoFriendKokito", "iconcancel", "NoFriendKokito"));
       tipList.Add(new TipDescription("AutoGather", "icongold", "AutoGather"));
        tipList.Add(new TipDescription("FriendHelp", "iconfriendlytrade", "FriendHelp"));
        tipList.Add(new TipDescription("HelpFriend", "iconfairplay", "HelpFriend"));
        tipList.Add(new TipDescription("BoatShared", "iconunitedwestand", "BoatShared"));
        tipList.Add(new TipDescription("NoAlliance", "iconmarket", "NoAlliance"));
        tipList.Add(new TipDescription("MailSent", "iconsend", "MailSent"));
        tipList.Add(new TipDescription("PlayerKicked", "iconattention", "PlayerKicked"));
        tipList.Add(new TipDescription("CantLeaveAlliance", "iconattention", "CantLeaveAlliance"));
        tipList.Add(new TipDescription("AllianceNotFound", "iconmist", "AllianceNotFound"));
        tipList.Add(new TipDescription("CantLeaveFaction", "iconattention", "CantLeaveFaction"));
        tipList.Add(new TipDescription("AllianceFactionError", "iconswornennemi", "AllianceFactionError"));
        tipList.Add(new TipDescription("AllianceInviteSuccess", "iconsend", "AllianceInviteSuccess"));
        tipList.Add(new TipDescription("NewWorker", "iconkoalu", "NewWorker"));
        tipList.Add(new TipDescription("NewLifeguard", "iconSwimmer", "NewLifeguard"));
        tipList.Add(new TipDescription("CampaignUnlocked", "world", "CampaignUnlocked"));
        tipList.Add(new TipDescription("Roulette", "icongold03", "Roulette"));
        tipList.Add(new TipDescription("AccountWarning", "iconattention", "AccountWarning"));
		tipList.Add(new TipDescription("NoBuoy", "iconrescue", "NoBuoy"));
        tipList.Add(new TipDescription("WhatIsBuoy", "iconrescue", "WhatIsBuoy"));
        tipList.Add(new TipDescription("GetBuoy", "iconrescue", "GetBuoy"));
        tipList.Add(new TipDescription("BuoyGain", "iconcanette", "BuoyGain"));
        tipList.Add(new TipDescription("CanWon", "iconcanette", "CanWon"));
        tipList.Add(new TipDescription("GiveBuoy", "iconbuoy", "GiveBuoy"));
        tipList.Add(new TipDescription("NoEveryplay", "iconcancel", "NoEveryplay"));
		tipList.Add(new TipDescription("CantParkHero", "iconironking", "CantParkHero"));
        tipList.Add(new TipDescription("GridIsFull", parkingSymbol, "GridIsFull"));
        tipList.Add(new TipDescription("GridIsFullEx", parkingSymbol, "GridIsFull"));
        tipList.Add(new TipDescription("GridIsFullSimple", "iconattention", "GridIsFullSimple"));
        tipList.Add(new TipDescription("ResourceRefund", "iconboativersity", "ResourceRefund"));
        tipList.Add(new TipDescription("RewardAvailable", "iconalliances", "RewardAvailable"));
        tipList.Add(new TipDescription("MarchandAvailable", "iconmission64", "MarchandAvailable"));
        tipList.Add(new TipDescription("SponsorShare", "iconboativersity", "SponsorShare"));
        tipList.Add(new TipDescription("AllianceShare", "iconboativersity", "AllianceShare"));
	}

    /// <summary>
    /// Custom notifications queued by addCustomNotifToQueue and shown together by
    /// displayCustomNotifQueue.
    /// </summary>
    private List<CustomTip> pendingTip = new List<CustomTip>();

    /// <summary>
    /// On the Game level, outside a visit, both queues are flushed after 0.5 s and the late popup
    /// sequence starts; during a visit the queues are kept. Any other level except Splash removes
    /// all tips.
    /// </summary>
    private void OnLevelWasLoaded()
    {
        if (AssetBundleLoader.instance.loadedLevelName == "Game")
        {
            if (!SocialManager.instance.isVisitingFriend)
            {
                Invoke("displayTipHelpQueue", 0.5f);
                Invoke("displayCustomNotifQueue", 0.5f);

                StartCoroutine(displayLatePopup());
            }
		}
		else if (AssetBundleLoader.instance.loadedLevelName != "Splash")
		{
			deleteAll();
		}
	}

    /// <summary>
    /// Tips of the same type are removed first, except SUCCESS, which queues. Unknown ids are
    /// logged and skipped, but displayPopup still runs. For callTip(HELP, "GridIsFull") the entry
    /// holds parkingSymbol, so that object is cloned with the "Tips_GridIsFull" title and
    /// description.
    /// </summary>
    public void callTip(TypeTip type, params string[] idList)
    {
        if (type != TypeTip.SUCCESS)
        {
            delete(type);
        }

        foreach (string tipID in idList)
        {
            TipDescription currentTip = tipList.Find(c => c.id == tipID);
            if (currentTip != null)
            {
                if (String.IsNullOrEmpty(currentTip.spriteName))
                {
                    createNewTip(type, currentTip.gameObj, GameLocalization.instance.Get("Tips_" + currentTip.idText + "_Title"), GameLocalization.instance.Get("Tips_" + currentTip.idText + "_Desc"));
                }
                else
                {
                    createNewTip(type, currentTip.spriteName, GameLocalization.instance.Get("Tips_" + currentTip.idText + "_Title"), GameLocalization.instance.Get("Tips_" + currentTip.idText + "_Desc"), string.Empty);
                }
            }
            else
            {
                Debug.LogWarning("No tip box found. ID asked : " + tipID);
            }
        }

        displayPopup(type);
    }

    /// <summary>
    /// The ids are later shown as HELP tips by displayTipHelpQueue.
    /// </summary>
    public void callHelpTipLater(TypeTip type, params string[] idList)
    {
        queueID.AddRange(idList);
    }

    private void displayTipHelpQueue()
    {
        if (queueID.Count > 0)
        {
            callTip(TypeTip.HELP, queueID.ToArray());
        }
        // Cleared after the call so the same ids are not shown twice.
        queueID.Clear();
    }

    public void callCustomTip(TypeTip type, string spriteName, string title, string text, string uiToOpen = "")
	{
		if (type != TypeTip.SUCCESS)
		{
			delete(type);
		}

		createNewTip(type, spriteName, title, text, uiToOpen);

		displayPopup(type);
	}

	public void callCustomTip(TypeTip type, GameObject obj, string title, string text)
	{
		if (type != TypeTip.SUCCESS)
		{
			delete(type);
		}
		
		createNewTip(type, obj, title, text);
		
		displayPopup(type);
	}

    public void addCustomNotifToQueue(CustomTip customTip)
    {
        // Identical sprite, title and description count as a duplicate and are not queued again.
        if (!pendingTip.Exists(c => c.spriteName == customTip.spriteName && c.desc == customTip.desc && c.title == customTip.title))
        {
            pendingTip.Add(customTip);
        }
    }

    public void removeCustomNotifToQueue(string title)
    {
        pendingTip.RemoveAll(c => c.title == title);
    }

    public void displayCustomNotifQueue()
    {
        if (pendingTip.Count > 0)
        {
            callManyCustomTip(TypeTip.NOTIFICATION, pendingTip.ToArray());
        }
        pendingTip.Clear();
    }

    /// <summary>
    /// Unlike callTip, this removes existing tips of the type even for SUCCESS.
    /// </summary>
    public void callManyCustomTip(TypeTip type, params CustomTip[] customTips)
    {
        delete(type);

        foreach (CustomTip currentTip in customTips)
        {
            if (String.IsNullOrEmpty(currentTip.spriteName))
            {
                createNewTip(type, currentTip.gameObj, currentTip.title, currentTip.desc);
            }
            else
            {
                createNewTip(type, currentTip.spriteName, currentTip.title, currentTip.desc, string.Empty);
            }
        }

        displayPopup(type);
    }

	/// <summary>
	/// Clones the prefab for the type under that type's layout and registers it in
	/// instanciatePopup. Success clones are queued and stay hidden if another banner is ahead of
	/// them.
	/// </summary>
	private TipPopup createNewTip(TypeTip type, string spriteName, string title, string text, string uiToOpen = "")
	{
		GameObject obj = tipNotifObject;
		switch (type) {
		case TypeTip.NOTIFICATION:
			obj = tipNotifObject;
			break;
		case TypeTip.HELP:
			obj = tipHelpObject;
			break;
		case TypeTip.SUCCESS:
			obj = tipSuccessObject;
			break;
		}

        GameObject clone = Instantiate(obj, obj.transform.position, obj.transform.rotation) as GameObject;
		clone.transform.SetParent(getTransform(type));
		clone.transform.localScale = Vector3.one;
		clone.transform.localPosition = Vector3.zero;

        instanciatePopup.Add(clone);

        TipPopup tipPopUp = clone.GetComponent<TipPopup>();

		tipPopUp.title.text = title;

        // A success title with a line break is split: "A\nB" puts "A" in subTitle, "B" in subLevel
        // and leaves the main title blank; only the first two lines are used.
        if (tipPopUp.type == TypeTip.SUCCESS)
        {
            if (title.Contains("\n"))
            {
                tipPopUp.subTitle.text = title.Split('\n')[0];
                tipPopUp.subLevel.text = title.Split('\n')[1];
                tipPopUp.title.text = string.Empty;
            }
            else
            {
                tipPopUp.subTitle.text = string.Empty;
                tipPopUp.subLevel.text = string.Empty;
            }
        }
        
		tipPopUp.uiToOpen = uiToOpen;

		tipPopUp.desc.text = text;

		// With no sprite name the cover image is turned off instead of left showing a prefab
		// default.
		if (!string.IsNullOrEmpty(spriteName))
		{
			tipPopUp.cover.sprite = GUIContentManager.instance.getSprite(spriteName);
		}
		else
		{
			tipPopUp.cover.enabled = false;
		}

		tipPopUp.manager = this;

        tipPopUp.timeBeforeClose = getTimeBeforeClose(type);

        if (type == TypeTip.SUCCESS)
        {
            if (pendingSuccessPopup.Count > 0)
            {
                clone.SetActive(false);
            }
            pendingSuccessPopup.Add(clone);
        }

		return tipPopUp;
	}

    /// <summary>
    /// Builds the tip without a sprite, then clones showObj into the popup's objContener as its
    /// visual.
    /// </summary>
    private TipPopup createNewTip(TypeTip type, GameObject showObj, string title, string text)
    {
        TipPopup tipPopup = createNewTip(type, string.Empty, title, text, string.Empty);

        tipPopup.cover.enabled = false;

        GameObject clone = Instantiate(showObj, showObj.transform.position, showObj.transform.rotation) as GameObject;
        clone.transform.SetParent(tipPopup.objContener.transform);
        clone.transform.localPosition = Vector3.zero;
        clone.transform.localScale = Vector3.one;

        return tipPopup;
    }

    /// <summary>
    /// Zero means the tip never closes by itself, so help tips stay until closed by the player or
    /// code.
    /// </summary>
    public float getTimeBeforeClose(TypeTip type)
    {
        switch (type)
        {
            case TypeTip.NOTIFICATION:
                return timeBeforeCloseNotif;
            case TypeTip.HELP:
                return 0;
            case TypeTip.SUCCESS:
                return timeBeforeCloseSuccess;
            default:
                return 0;
        }
    }

	/// <summary>
	/// During a visit, non-success tips are blocked and all tips are removed, success ones
	/// included, unless okForNextPopupInVisit is set. A success banner starts only when it is alone
	/// in the queue; later ones are shown by showNextSuccess.
	/// </summary>
	private void displayPopup(TypeTip type)
	{
        if (SocialManager.instance.isVisitingFriend && !okForNextPopupInVisit && type != TypeTip.SUCCESS)
        {
            deleteAll();
            return;
        }

        okForNextPopupInVisit = false;

		switch (type) {
		case TypeTip.NOTIFICATION:
			displayNotifPopup();
			break;
		case TypeTip.HELP:
			displayHelpPopup();
			break;
		case TypeTip.SUCCESS:
                if (pendingSuccessPopup.Count == 1)
                {
                    displaySuccessPopup(true);
                }
			break;
		}
	}

	private void displayNotifPopup()
	{
		animatorNotif.SetTrigger("open");
	}

	private void displayHelpPopup()
	{
		animatorHelp.SetTrigger("open");
	}

    /// <summary>
    /// In the tutorial, only the "success" sound object is created and the head banner is dropped
    /// unseen. Otherwise the head is activated, with the full animation on first display and the
    /// short one for banners that follow.
    /// </summary>
    private void displaySuccessPopup(bool firstTime = true)
    {
        if (TutorialManager.instance.isInTutorial())
        {
            Instantiate(pendingSuccessPopup[0].GetComponent<SuccessPopupPanelAnim>().sound.Find(c => c.name == "success"));
            onSuccessClosed();

            return;
        }

        pendingSuccessPopup[0].SetActive(true);
        SuccessPopupPanelAnim currentSuccessPopup = pendingSuccessPopup[0].GetComponent<SuccessPopupPanelAnim>();

        if (firstTime)
        {
            currentSuccessPopup.doFullAnim();
        }
        else
        {
            currentSuccessPopup.doSimpleAnim();
        }
    }

	/// <summary>
	/// SUCCESS has no animator here; its closing goes through closeAndContinueSuccess.
	/// </summary>
	public void close(TypeTip type)
	{
		switch( type )
		{
		case TypeTip.HELP:
			animatorHelp.SetTrigger("close");
			break;
		case TypeTip.NOTIFICATION:
			animatorNotif.SetTrigger("close");
			break;
		}
	}

	/// <summary>
	/// For notifications and help, every tip of the caller's type is marked closed so none starts
	/// its own close, then the shared animator closes. The clones are destroyed later by
	/// onNotifClosed or onHelpClosed. A null caller closes the help panel.
	/// </summary>
	public void close(TipPopup caller)
	{
        if (caller != null)
        {
            if (caller.type == TypeTip.SUCCESS)
            {
                StartCoroutine(closeAndContinueSuccess(caller.gameObject));
            }
            else
            {
                foreach (GameObject tipObj in instanciatePopup.FindAll(c => c.GetComponent<TipPopup>().type == caller.type))
                {
                    TipPopup currentTip = tipObj.GetComponent<TipPopup>();
                    currentTip.alreadyClosed = true;
                }

                caller.alreadyClosed = true;

                close(caller.type);
            }
        }
        else
        {
            close(TypeTip.HELP);
        }
	}

    /// <summary>
    /// Reached from TipPopup after three close retries: help and notification tips are destroyed
    /// directly through the named cleanup method, and a success banner moves the queue on.
    /// </summary>
    public void forceClose(TipPopup caller)
    {
        if (caller.type == TypeTip.SUCCESS)
        {
            showNextSuccess();
            return;
        }
        // Invoke looks the method up by name, so renaming onNotifClosed or onHelpClosed breaks
        // this path.
        Invoke(getCloseCallbackMethod(caller.type), 0f);
    }

    public string getCloseCallbackMethod(TypeTip type)
    {
        switch (type)
        {
            case TypeTip.NOTIFICATION:
                return "onNotifClosed";
            case TypeTip.HELP:
                return "onHelpClosed";
            case TypeTip.SUCCESS:
                return "onSuccessClosed";
            default:
                return string.Empty;
        }
    }

	public void onNotifClosed()
	{
		foreach (GameObject tipObj in instanciatePopup.FindAll(c => c.GetComponent<TipPopup>().type == TypeTip.NOTIFICATION))
		{
			Destroy(tipObj);
		}
        instanciatePopup.RemoveAll(c => c.GetComponent<TipPopup>().type == TypeTip.NOTIFICATION);
	}

	public void onHelpClosed()
	{
		foreach (GameObject tipObj in instanciatePopup.FindAll(c => c.GetComponent<TipPopup>().type == TypeTip.HELP))
		{
			Destroy(tipObj);
		}
        instanciatePopup.RemoveAll(c => c.GetComponent<TipPopup>().type == TypeTip.HELP);
	}

	/// <summary>
	/// Removes the head banner from both lists and destroys it; does nothing on an empty queue.
	/// </summary>
	public void onSuccessClosed()
	{
        if (pendingSuccessPopup.Count > 0)
        {
            GameObject tipObj = pendingSuccessPopup[0];
            pendingSuccessPopup.RemoveAt(0);
            instanciatePopup.Remove(tipObj);
            Destroy(tipObj);
        }
	}

	public void delete(TypeTip type)
	{
		foreach (GameObject tipObj in instanciatePopup.FindAll(c => c.GetComponent<TipPopup>().type == type))
		{
			Destroy(tipObj);
		}
		instanciatePopup.RemoveAll(c => c.GetComponent<TipPopup>().type == type);
	}

	/// <summary>
	/// Also empties the success queue, so a banner waiting in it is dropped too.
	/// </summary>
	public void deleteAll()
	{
		if (instanciatePopup == null)
			return;

		foreach (GameObject tipObj in instanciatePopup)
		{
			Destroy(tipObj);
		}
		instanciatePopup.Clear();
		pendingSuccessPopup.Clear();
	}

	/// <summary>
	/// Returns null for a type not listed.
	/// </summary>
	public Transform getTransform(TypeTip type)
	{
		switch (type) {
		case TypeTip.NOTIFICATION:
			return layoutNotif;
		case TypeTip.HELP:
			return layoutHelp;
		case TypeTip.SUCCESS:
			return layoutSuccess;
		}
		return null;
	}

    /// <summary>
    /// Polls every 0.2 s until the close animation reports it is done, waits one more frame, then
    /// shows the next banner.
    /// </summary>
    public System.Collections.IEnumerator closeAndContinueSuccess(GameObject caller)
    {
        SuccessPopupPanelAnim sppa = caller.GetComponent<SuccessPopupPanelAnim>();
        sppa.closeSimpleAnim();

        while (!sppa.closeFinished)
        {
            yield return new WaitForSeconds(0.2f);
        }

        yield return 0;

        showNextSuccess();
    }

    // Drops the head of the queue and shows the next banner with the short animation.
    private void showNextSuccess()
    {
        onSuccessClosed();

        if (pendingSuccessPopup.Count > 0)
        {
            displaySuccessPopup(false);
        }
    }

    // Late Call Popup
    private bool popupNeedsToBeCalled;

    /// <summary>
    /// Ten priority slots, shown from index 0 up. A later popup given the same priority replaces
    /// the earlier one.
    /// </summary>
    public string[] popupToCall = new string[10];

    /// <summary>
    /// Priority is clamped to 0 to 9, so a priority of 15 lands in slot 9 and -2 in slot 0.
    /// </summary>
    public void addLatePopup(string latePopup, int priority)
    {
        if (priority < 0)
        {
            priority = 0;
        }

        if (priority > 9)
        {
            priority = 9;
        }

        popupToCall[priority] = latePopup;
        popupNeedsToBeCalled = true;
    }

    public bool isLatePopupWillRun()
    {
        return popupNeedsToBeCalled;
    }

    /// <summary>
    /// Set when displayLatePopup finishes its pass, whether or not anything was shown.
    /// </summary>
    public bool latePopupCallEnded;

    /// <summary>
    /// True while late popups are being shown; no-conflict popups wait for it to clear.
    /// </summary>
    public bool latePopupRunning;
    
    /// <summary>
    /// Waits 0.6 s, then for the loading animation to end, the three server-ready flags and the
    /// tutorial helper. If a late popup was added, it waits until no help or success tip exists,
    /// then shows each slot in order and waits for each to close before the next. Every slot is
    /// emptied either way.
    /// </summary>
    public IEnumerator displayLatePopup()
    {
        latePopupCallEnded = false;

        yield return new WaitForSeconds(0.6f);

        while (GameManager.instance.animLoading.gameObject.activeInHierarchy)
        {
            yield return 0;
        }

        while (!ServerManager.instance.islandPropertiesReady || !ServerManager.instance.boatsReady || !ServerManager.instance.islandReady)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(0.05f);

        while (TutorialManager.instance.isPapyHelpRunning())
        {
            yield return new WaitForSeconds(0.1f);
        }

        latePopupRunning = true;

        if (popupNeedsToBeCalled)
        {
            while (instanciatePopup.FindAll(c => c.GetComponent<TipPopup>().type == TypeTip.HELP).Count > 0)
            {
                yield return new WaitForSeconds(0.1f);
            }

            while (instanciatePopup.FindAll(c => c.GetComponent<TipPopup>().type == TypeTip.SUCCESS).Count > 0)
            {
                yield return new WaitForSeconds(0.1f);
            }

            for (int i = 0; i < popupToCall.Length; i++)
            {
                // A slot is skipped when the level name lacks "Game" or the popup is already
                // shown; it is still emptied below.
                if (!String.IsNullOrEmpty(popupToCall[i]) && AssetBundleLoader.instance.loadedLevelName.Contains("Game") && !GUIManager.instance.isUIDisplayed(popupToCall[i]))
                {
                    GameObject menu = GUIManager.instance.displayUIElement(popupToCall[i], true, true);

                    // The options popup opens on its Changelog tab.
                    if (popupToCall[i] == "OptionPopup")
                    {
                        menu.GetComponent<menuPopup>().ongletManager.changeOngletById("Changelog", true);
                    }

                    while (GUIManager.instance.isUIDisplayed(popupToCall[i]))
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                popupToCall[i] = string.Empty;
            }
        }
        else
        {
            for (int i = 0; i < popupToCall.Length; i++)
            {
                popupToCall[i] = string.Empty;
            }
        }

        latePopupRunning = false;

        latePopupCallEnded = true;

        popupNeedsToBeCalled = false;
    }

    private List<string> currentlyInNoConflict = new List<string>();

    /// <summary>
    /// A request is ignored while the same popup is already waiting here or sits in a late-popup
    /// slot.
    /// </summary>
    public void displayPopupNoConflict(string popupName, bool stockElement = true)
    {
        if (currentlyInNoConflict.Contains(popupName))
            return;

        for (int i = 0; i < popupToCall.Length ; i++)
        {
            if (!String.IsNullOrEmpty(popupToCall[i]) && popupToCall[i] == popupName)
            {
                return;
            }    
        }   

        currentlyInNoConflict.Add(popupName);

        StartCoroutine(displayPopupNoConflictRoutine(popupName, stockElement));
    }

    /// <summary>
    /// Uses the same waits as the late popups, plus one second, then waits for late popups to
    /// finish and for no UI element to be shown. After the popup closes, its name is released so it
    /// can be asked for again.
    /// </summary>
    private IEnumerator displayPopupNoConflictRoutine(string popupName, bool stockElement)
    {
        yield return new WaitForSeconds(0.6f);

        while (GameManager.instance.animLoading.gameObject.activeInHierarchy)
        {
            yield return 0;
        }

        while (!ServerManager.instance.islandPropertiesReady || !ServerManager.instance.boatsReady || !ServerManager.instance.islandReady)
        {
            yield return 0;
        }

        while (TutorialManager.instance.isPapyHelpRunning())
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(1.0f);

        while (latePopupRunning)
        {
            yield return 0;
        }

        while (GUIManager.instance.currentElements.Count > 0)
        {
            yield return 0;
        }

        GUIManager.instance.displayUIElement(popupName, stockElement, true);

        while (GUIManager.instance.isUIDisplayed(popupName))
        {
            yield return 0;
        }

        currentlyInNoConflict.Remove(popupName);
    }

	public bool isPending(string tipName)
	{
		// Matches by title, the same field removeCustomNotifToQueue uses.
		return pendingTip.Find(c => c.title == tipName) != null;
	}

    public bool isHelpNotifAlreadyDisplayed()
    {
        // Counts help ids still queued as well as help tips already built.
        return instanciatePopup.FindAll(c => c.GetComponent<TipPopup>().type == TypeTip.HELP).Count > 0 || queueID.Count > 0;
    }
}
