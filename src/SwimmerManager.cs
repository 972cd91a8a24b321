/*
 * Places the lifeguard swimmers around the scene and plays their idle animations. Start hides each
 * swimmer with no matching lifeguard entry, gives each newly shown swimmer a random spot and skin,
 * and rebuilds the animManager list. The RefreshBuoyDisplayEvent subscribed in Awake re-runs
 * Start, so that pass repeats whenever buoy data changes. A self-rescheduling randomAnim timer
 * then picks a swimmer every few seconds and plays a plain or buoy idle clip through doAnim.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwimmerManager : MonoBehaviour
{
    private static SwimmerManager mInst;
    public static SwimmerManager instance { get { return mInst; } }
    public Transform transformAvailable;
	public List<GameObject> swimmers;
	public List<AnimationManager> animManager;
    public int givenSwimmerSelected;

    /// <summary>
    /// Only the first instance becomes the singleton. The whole object stays disabled until the
    /// tutorial is within four steps of its last step.
    /// </summary>
    void Awake()
    {
        if (mInst == null)
            mInst = this;

        if (Player.instance.userData.tutoStep < TutorialManager.instance.tutorialMaxStep - 4)
            gameObject.SetActive(false);

		Events.instance.RefreshBuoyDisplayEvent += onRefreshBuoy;
    }

    /// <summary>
    /// This can run many times through onRefreshBuoy, so animManager is cleared first and swimmers
    /// that are already visible keep their position.
    /// </summary>
    void Start()
    {
		List<Transform> availableTransform = new List<Transform>();

        for (int i = 0; i < transformAvailable.childCount;i++)
        {
			availableTransform.Add(transformAvailable.GetChild(i));
        }

		List<Transform> availableTransformForThisSwimmer = new List<Transform>();

		animManager.Clear ();
		for (int i = 0; i < swimmers.Count; i++)
		{
			GameObject swimObj = swimmers[i];

			// Spots are matched to a swimmer by sharing its GameObject name.
			availableTransformForThisSwimmer = availableTransform.FindAll(delegate(Transform c) { return c.name == swimObj.name; });

			int randPick = Random.Range(0, availableTransformForThisSwimmer.Count);
			
			// A swimmer that is currently hidden is about to appear, so only those get a fresh
			// spot, status bar and texture.
			bool needPassage = !swimObj.activeInHierarchy;

			// Swimmer i is shown only when a lifeguard with id i exists.
			if ( Player.instance.buoysManager == null
			     || 
			     (
			   		 ! Player.instance.buoysManager.lifeguards.Exists( delegate(Lifeguard c) {return c.id == i;} )
			   	 )
			    )
			{
				if (!needPassage){
					StatusBarMaster sbm = swimmers[i].GetComponent<StatusBarMaster>();
					if (sbm != null && sbm.statusBarSlaveList != null && sbm.statusBarSlaveList.Count > 0){
						sbm.statusBarSlaveList[0].gameObject.SetActive(false);
					}
				}
				swimObj.SetActive(false);
				continue;
			}

			if (needPassage)
			{
				//Move the swimmer to a random place from the list of the swimmer's available location
				swimObj.transform.position = availableTransformForThisSwimmer[randPick].position;
				swimObj.transform.rotation = availableTransformForThisSwimmer[randPick].rotation;

				StatusBarMaster sbm = swimmers[i].GetComponent<StatusBarMaster>();
				if (sbm != null && sbm.statusBarSlaveList != null && sbm.statusBarSlaveList.Count > 0){
					sbm.statusBarSlaveList[0].gameObject.SetActive(true);
				}
			}

			swimObj.SetActive(true);

			if (swimObj.activeInHierarchy)
			{
				animManager.Add (swimObj.GetComponentInChildren<AnimationManager>());
				if (needPassage)
				{
					// Each axis offset is 0 or 0.5, so the skin is one of four texture quadrants,
					// for example (0.5, 0).
					swimObj.GetComponentInChildren<SkinnedMeshRenderer>().GetComponent<Renderer>().material.mainTextureOffset=new Vector2(Random.Range(0,2)==0?0f:0.5f,Random.Range(0,2)==0?0f:0.5f);
				}
			}
		}

		if ( Player.instance.buoysManager != null) {
			givenSwimmerSelected = Random.Range(0, Player.instance.buoysManager.lifeguards.Count);
		}

		if(SocialManager.instance.isVisitingFriend) {
			// The short delay lets the visit scene settle before the give-buoy help popup is
			// checked.
			Invoke("firstTimeBuoy", 0.6f);
		}

		// The guard keeps repeated Start calls from starting several parallel animation timers.
		if(!IsInvoking("randomAnim")) {
			Invoke("randomAnim", Random.Range(3f, 7f));
		}

		// Players without the RescueBoats pin and with no PvP fights see no swimmers, unless they
		// are visiting a friend.
		if (!Player.instance.properties.playerPrefsHasPinsKey("RescueBoats") && Player.instance.userData.pvpCombatCount <= 0 && !SocialManager.instance.isVisitingFriend) {
			for (int i = 0; i < swimmers.Count; i++) {
				StatusBarMaster sbm = swimmers[i].GetComponent<StatusBarMaster>();
				if (sbm != null && sbm.statusBarSlaveList != null && sbm.statusBarSlaveList.Count > 0){
					sbm.statusBarSlaveList[0].gameObject.SetActive(false);
				}
				swimmers[i].SetActive(false);
			}
		}
    }

    public void OnDestroy()
    {
		Events.instance.RefreshBuoyDisplayEvent -= onRefreshBuoy;
	}
    
    public void onRefreshBuoy()
    {
        this.Start();
    }

	public void refreshAllTimeEnd() {
		foreach (GameObject swim in swimmers) {
			if (swim.activeInHierarchy)
			{
				HUDMaster46 myHUDMaster46 = swim.GetComponentInChildren<HUDMaster46>();
				if (myHUDMaster46 != null && myHUDMaster46.hudSlave != null)
				{
					myHUDMaster46.hudSlave.GetComponent<SwimmerPanel>().refreshTimeEnd();
				}
			}
		}
	}

	public void firstTimeBuoy() {
		if (SocialManager.instance.isVisitingFriend
            && SocialManager.instance.orignalPlayerBuoy.buoyGiven.Count < Player.instance.maxBuoyPerDay
            && !SocialManager.instance.orignalPlayerBuoy.buoyGiven.Contains(Player.instance.userData.userId)) {
			TipPopupManager.instance.okForNextPopupInVisit = true;
			// The flag is cleared again when no help popup was actually shown.
			if (!TipPopupReceiver.instance.helpPopupIfFirstTime(false,"GiveBuoy")) {
				TipPopupManager.instance.okForNextPopupInVisit = false;
			}
		}
	}

	public void randomAnim() {
		if ( Player.instance.buoysManager != null && Player.instance.buoysManager.lifeguards.Count > 0) {
			// The id is drawn from the lifeguard count but is used to index swimmers.
			int id = Random.Range(0, Player.instance.buoysManager.lifeguards.Count);
			if (swimmers[id].activeInHierarchy)
			{
				if (hasABuoy(id)){
					doAnim("idle2buoy", id);
				} else {
					doAnim("idle2", id);
				}
			}
		}
		// It reschedules on every call, even when nothing was played, so the loop keeps running.
		Invoke("randomAnim", Random.Range(3f, 7f));
	}

	public bool hasABuoy(int id) {

		// The first count swimmers count as holding a buoy. For example, with count 2, ids 0 and 1
		// return true.
		return Player.instance.buoysManager.count > id;
	}

	public void doAnim(string anim, int id, bool loop = false) {
		if (animManager.Count>id && animManager[id].gameObject.activeInHierarchy) {
			if( loop){
				animManager[id].playLoop(anim);
			} else {
				animManager[id].playOnce(anim);
			}
		}
	}
}
