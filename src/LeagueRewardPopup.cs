/*
 * Builds the end-of-season league reward popup from Player.instance.currentLeague and
 * currentLeagueReward, and lets the player claim the reward. Start fills in the current and next
 * league, the rank reached, whether the player moved up or down, and the participation and rank
 * rewards, totalling gold, mana and diamonds into ressourcesAnim. getReward claims once, plays the
 * gain animations and starts checkCloseButton. forceEnteringLeague is another way in: it shows
 * only the entered league and makes Start do nothing. close stays locked until the league key
 * changes from previousLeagueKey or five seconds have passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LeagueRewardPopup : MonoBehaviour {
		
	//reward
	public Image cupLeague;
	public Color[] leagueColor;
	public Text leagueText;
	public Image cupNextLeague;
	public Text leagueNextText;
	public Text position;
	public Text grade;
	public Color[] colorGrade;

	public Image participationReward;
	public Image rankReward;
	public GameObject noParticipation;
	public Text participationText;
	public Text rankText;
	
	public Animation mainAnim;


	/// <summary>
	/// League key at the time the popup opened; checkCloseButton and close treat a different
	/// current key as a sign that the league change has arrived.
	/// </summary>
	public string previousLeagueKey;

	/// <summary>
	/// Set by forceEnteringLeague so that Start does nothing; it only has this effect if it is set
	/// before Start runs.
	/// </summary>
	private bool dontStart = false;

	public GameObject closeButton;

	/// <summary>
	/// Time of the claim or forced entry; close is refused for five seconds after it unless the
	/// league key has changed.
	/// </summary>
	private float timeWhenClosing;

	/// <summary>
	/// Total gained per resource ("gold", "mana", "diamond") over both rewards, replayed by
	/// getReward; "can" rewards are never added.
	/// </summary>
	private Dictionary<string,int> ressourcesAnim = new Dictionary<string,int>();
	
	void Start () {

		if(dontStart){
			return;
		}

		previousLeagueKey = Player.instance.currentLeague.leagueKey;

		// league numeric value
		int division = (int)(Player.instance.currentLeague.leagueID/3f)+1;
		// The division comes from groups of three league IDs, e.g. leagueID 4 gives (int)(4/3f)+1
		// = 2; the colour index is clamped so a division past the colour array reuses its last
		// colour.
		leagueText.text = GameLocalization.instance.Get("League_Title_"+(division))+" ";
		leagueText.color = leagueColor[Mathf.Clamp(division-1,0,leagueColor.Length-1)];
		// Appends 3 - leagueID%3 letters "I": leagueID 3 gives "III", 4 gives "II", 5 gives "I".
		for (int i = 1; i <= 3 - Player.instance.currentLeague.leagueID%3; i++) {
			leagueText.text+="I";
		}
		cupLeague.sprite = GUIContentManager.instance.getCupSprites(Player.instance.currentLeague.leagueID);

		// league next numeric value
		int nextId = Player.instance.currentLeague.leagueID + Player.instance.currentLeagueReward.changeRank;
		// The next league is the current ID shifted by changeRank (negative when going down),
		// shown the same way as the current one.
		int nextdivision = (int)(nextId/3f)+1;
		leagueNextText.text = GameLocalization.instance.Get("League_Title_"+(nextdivision))+" ";
		leagueNextText.color = leagueColor[Mathf.Clamp(nextdivision-1,0,leagueColor.Length-1)];
		for (int i = 1; i <= 3 - nextId%3; i++) {
			leagueNextText.text+="I";
		}
		cupNextLeague.sprite = GUIContentManager.instance.getCupSprites(nextId);


		// position
		string positionString = Player.instance.currentLeagueReward.rankReached.ToString("0");
		// The localized template has _VALUE replaced by the rank and _SUFIX by the suffix
		// getSuffixe finds for that rank.
		position.text = GameLocalization.instance.Get("Popup_LeagueReward_Position").Replace("_VALUE",positionString).Replace("_SUFIX",getSuffixe(positionString));

		// change of league
		if(Player.instance.currentLeagueReward.changeRank < 0){
			grade.text = GameLocalization.instance.Get("Popup_LeagueReward_RankDown");
			grade.color = colorGrade[0];
			// After a drop in rank, a tip is shown one second later.
			Invoke("askForTuto",1f);
		}
		else if(Player.instance.currentLeagueReward.changeRank > 0){
			grade.text = GameLocalization.instance.Get("Popup_LeagueReward_RankUp");
			grade.color = colorGrade[1];
		}
		else{
			grade.text = GameLocalization.instance.Get("Popup_LeagueReward_RankStay");
			grade.color = colorGrade[2];
		}
		

		// reward


		if(string.IsNullOrEmpty(Player.instance.currentLeagueReward.participationReward)){
			// With no participation reward, the "none" marker is shown and the text is cleared.
			noParticipation.SetActive(true);
			participationText.text = string.Empty;
		}
		else{

			switch (Player.instance.currentLeagueReward.participationReward) {
			case "can" :
				participationReward.sprite = GUIContentManager.instance.getRewardSprite("iconmissions_cans");
				// The "### ### ##0" pattern groups digits by three with spaces, and Trim removes
				// any spaces left in front when the number is shorter than the pattern.
				participationText.text = GameLocalization.instance.Get("Popup_LeagueReward_Rewardcan").Replace("_VALUE",((int)Player.instance.currentLeagueReward.valuePReward).ToString("### ### ##0").Trim(' '));
				break;

			case "gold" :
				participationReward.sprite = GUIContentManager.instance.getRewardSprite("iconmissions_gold");
				// For gold, valuePReward is a percentage of the player's current max gold, e.g. 5
				// with a max of 20000 gives 1000.
				int participationAmount = (int)(Player.instance.getCurrentMaxGold() * Player.instance.currentLeagueReward.valuePReward/100f);
				participationText.text = GameLocalization.instance.Get("Popup_LeagueReward_Rewardgold").Replace("_VALUE",participationAmount.ToString("### ### ##0").Trim(' '));
				ressourcesAnim["gold"] = participationAmount;
				break;

			case "goldAndMana" :
				participationReward.sprite = GUIContentManager.instance.getRewardSprite("iconmissions_goldAndMana");
				participationAmount = (int)(Player.instance.getCurrentMaxGold() * Player.instance.currentLeagueReward.valuePReward/100f);
				participationText.text = GameLocalization.instance.Get("Popup_LeagueReward_RewardgoldAndMana").Replace("_VALUE",participationAmount.ToString("### ### ##0").Trim(' '));
				ressourcesAnim["gold"] = participationAmount;
				// goldAndMana grants the same amount of each.
				ressourcesAnim["mana"] = participationAmount;
				break;

			case "diamond" :
				participationReward.sprite = GUIContentManager.instance.getRewardSprite("iconmissions_diamond");
				participationText.text = GameLocalization.instance.Get("Popup_LeagueReward_Rewarddiamond").Replace("_VALUE",((int)Player.instance.currentLeagueReward.valuePReward).ToString("### ### ##0").Trim(' '));
				ressourcesAnim["diamond"] = (int)Player.instance.currentLeagueReward.valuePReward;
				break;

			}

		}
					
		// The rank reward uses the same rules as the participation reward but adds to any amount
		// already recorded for that resource.
		switch (Player.instance.currentLeagueReward.rankReward) {
		case "can" :
			rankReward.sprite = GUIContentManager.instance.getRewardSprite("iconmissions_cans");
			rankText.text = GameLocalization.instance.Get("Popup_LeagueReward_Rewardcan").Replace("_VALUE",((int)Player.instance.currentLeagueReward.valueRReward).ToString("### ### ##0").Trim(' '));
			break;
			
		case "gold" :
			rankReward.sprite = GUIContentManager.instance.getRewardSprite("iconmissions_gold");
			int rankAmount = (int)(Player.instance.getCurrentMaxGold() * Player.instance.currentLeagueReward.valueRReward/100f);
			rankText.text = GameLocalization.instance.Get("Popup_LeagueReward_Rewardgold").Replace("_VALUE",rankAmount.ToString("### ### ##0").Trim(' '));
			if(ressourcesAnim.ContainsKey("gold")){
				ressourcesAnim["gold"]+=rankAmount;
			}
			else{
				ressourcesAnim["gold"] = rankAmount;
			}
			break;
			
		case "goldAndMana" :
			rankReward.sprite = GUIContentManager.instance.getRewardSprite("iconmissions_goldAndMana");
			rankAmount = (int)(Player.instance.getCurrentMaxGold() * Player.instance.currentLeagueReward.valueRReward/100f);
			rankText.text = GameLocalization.instance.Get("Popup_LeagueReward_RewardgoldAndMana").Replace("_VALUE",rankAmount.ToString("### ### ##0").Trim(' '));
			if(ressourcesAnim.ContainsKey("gold")){
				ressourcesAnim["gold"]+=rankAmount;
			}
			else{
				ressourcesAnim["gold"] = rankAmount;
			}
			if(ressourcesAnim.ContainsKey("mana")){
				ressourcesAnim["mana"]+=rankAmount;
			}
			else{
				ressourcesAnim["mana"] = rankAmount;
			}
			break;
			
		case "diamond" :
			rankReward.sprite = GUIContentManager.instance.getRewardSprite("iconmissions_diamond");
			rankText.text = GameLocalization.instance.Get("Popup_LeagueReward_Rewarddiamond").Replace("_VALUE",((int)Player.instance.currentLeagueReward.valueRReward).ToString("### ### ##0").Trim(' '));
			if(ressourcesAnim.ContainsKey("diamond")){
				ressourcesAnim["diamond"]+=(int)Player.instance.currentLeagueReward.valueRReward;
			}
			else{
				ressourcesAnim["diamond"] = (int)Player.instance.currentLeagueReward.valueRReward;
			}
			break;
			
		}
		
	}


	public void askForTuto(){
		TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_NORMAL,"RetrogradedLeague",3);
	}


	/// <summary>
	/// Shows only the entered league: panels whose name contains "MainPanel" are hidden and the
	/// other children are shown. The popup then closes by itself after five seconds.
	/// </summary>
	public void forceEnteringLeague(int leagueID){


		dontStart = true;

		// league next numeric value
		int nextId = leagueID;
		int nextdivision = (int)(nextId/3f)+1;
		leagueNextText.text = GameLocalization.instance.Get("League_Title_"+(nextdivision))+" ";
		leagueNextText.color = leagueColor[Mathf.Clamp(nextdivision-1,0,leagueColor.Length-1)];
		for (int i = 1; i <= 3 - nextId%3; i++) {
			leagueNextText.text+="I";
		}
		cupNextLeague.sprite = GUIContentManager.instance.getCupSprites(nextId);


		for (int i = 0; i < mainAnim.transform.childCount; i++) {
			if(mainAnim.transform.GetChild(i).name.Contains("MainPanel")){
				mainAnim.transform.GetChild(i).gameObject.SetActive(false);
			}
			else{
				mainAnim.transform.GetChild(i).gameObject.SetActive(true);
			}
		}

		// With an empty key, any current league counts as changed, so the close button appears as
		// soon as a league exists.
		previousLeagueKey = string.Empty;

		timeWhenClosing = Time.time;

		closeButton.SetActive(false);
		StartCoroutine(checkCloseButton());

		Invoke("close",5);

	}

	/// <summary>
	/// Makes the claim run only once, even if the button is pressed again.
	/// </summary>
	private bool rewardGet = false;
	public void getReward(){

		if(rewardGet){return;}

		rewardGet = true;

		if(PlayerInfoUI.instance != null){
			// The league bar is updated straight away to the ID the player moves to.
			PlayerInfoUI.instance.changeCurrentLeaguePlayer(Player.instance.currentLeague.leagueID + Player.instance.currentLeagueReward.changeRank);
		}
		ServerManager.instance.sendClaimLeagueReward();

		if(ResourcesGUI.instance != null){
			foreach (KeyValuePair<string,int> kpv in ressourcesAnim)
			{
				ResourcesGUI.instance.animResourceGain(kpv.Key, kpv.Value, 1f, false);
			}
		}


		timeWhenClosing = Time.time;

		mainAnim.Play("LeagueRewardAnimMain");

		closeButton.SetActive(false);
		StartCoroutine(checkCloseButton());
		
		Invoke("close",5);
	}

	IEnumerator checkCloseButton(){

		// Waits one frame at a time until a league exists and its key differs from
		// previousLeagueKey.
		while(Player.instance.currentLeague == null || Player.instance.currentLeague.leagueKey == previousLeagueKey){yield return 0;}

		closeButton.SetActive(true);

	}
		
	private bool isClosing = false;

	public void close(){
		if(isClosing){
			return;
		}
		// Refused while the league is unchanged and less than five seconds have passed; the
		// five-second Invoke from getReward or forceEnteringLeague gets through this check.
		if(Player.instance.currentLeague.leagueKey == previousLeagueKey && Time.time < timeWhenClosing+5 ){
			return;
		}

		if(GameBottomUI.instance != null){
			GameBottomUI.instance.notificationLeaderboard.SetActive(true);
		}
		isClosing = true;
		this.mainAnim.Play("LeagueRewardCloseAnim");
		Invoke("destroyMe",0.5f);
	}

	void destroyMe(){
		GUIManager.instance.deleteUIElement(this.gameObject.name);
	}
	
	/// <summary>
	/// Reads a comma-separated localized list whose entries before the last are "position-suffix"
	/// pairs and whose last entry is the default. With "1-st,2-nd,th", "2" gives "nd" and "7" gives
	/// "th".
	/// </summary>
	public string getSuffixe(string position){
		string fileText = GameLocalization.instance.Get("numberSuffixe");
		string[] lines = fileText.Split(',');
		for(int i = 0; i < lines.Length-1; ++i){
			
			if(lines[i].Split('-')[0] == position){
				return lines[i].Split('-')[1];
			}
		}
		return lines[lines.Length-1];
	}
}
