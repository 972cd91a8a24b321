using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
#if UNITY_IOS || UNITY_ANDROID
using UnityEngine.Advertisements;
#endif

public class ChatUI : MonoBehaviour
{

	//General
	private DateTime lastRefresh = new DateTime(2010,1,1);
	private string lastName = string.Empty;

	//Instance
	private static ChatUI mInst;
	public static ChatUI instance { get{ return mInst; } }

	//Game objects
	public GameObject chatObject;
	public GameObject rewardObject;
	public GameObject globalPanel;
	public GameObject connectedObject;

	public GameObject chatAlliancePanel;
	public UnityEngine.UI.ScrollRect allianceScrollRect;
	public Transform connectedAllianceParent;
	public Transform chatAllianceParent;

	public GameObject chatGeneralPanel;
	public Transform chatGeneralParent;
	public int chatMaxSize=50;
	public int chatGeneralMaxSize = 20;
	public float cooldownRefreshGeneralChat = 3;

	public Button buttonGeneral;
	public Button buttonAlliance;

	private bool isInAlliancePanel;
	private int indexAllianceChatAppeared = 10;

	public CanvasGroup cg;
	public CanvasGroup cgGame;
	public InputField inputChat;
	public Animation animation;

	public List<ChatTypeAction> actions;

	private List<GameObject> connectedObjects=new List<GameObject>();
	private List<GameObject> chatObjects=new List<GameObject>();
	private List<GameObject> generalChatObjects = new List<GameObject>();

	//Others
	public GameObject bulleNotif;
	public Text bulleCount;
	public GameObject generalChatNotif;

	public bool opened;
	public bool isAnimating;
	public int notifSinceOpen=0;
	private bool noNotif;
	private float lastRefreshGeneralChat;

	private float lastPost;
	private bool firstOpening = true;
	public int messageAllowed = 2;
	public float secondBetweenPost = 15f;

	//Verification on scroll
	public bool isInAllianceChat()
	{
		return isInAlliancePanel;
	}

	private bool canVerifyPosition;

	private void Update()
	{
		if (opened)
		{
			// Refresh general chat
			if(Time.time > lastRefreshGeneralChat + cooldownRefreshGeneralChat)
			{
				ServerManager.instance.refreshGeneralChat();
				lastRefreshGeneralChat = Time.time;
			}

			// Refresh alliance chat
			if (isInAlliancePanel && indexAllianceChatAppeared < chatMaxSize)
			{
				if (!canVerifyPosition) canVerifyPosition = true;
				else {
					if (allianceScrollRect.verticalNormalizedPosition > 0.9f)
					{
						for (int i = indexAllianceChatAppeared; i < Mathf.Clamp(indexAllianceChatAppeared + 10, 0, chatObjects.Count); i++)
						{
							chatObjects[i].SetActive(true);
						}

						indexAllianceChatAppeared += 10;
						canVerifyPosition = false;
					}
				}
			}
		}
	}

	void Awake () 
	{
		if (mInst == null)
		{
			mInst = this;
		}
		else if (mInst != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad (this);
	}

	void Start () 
	{
		// Subscription to events
		Events.instance.UserConnected += onUserConnected;
		Events.instance.UserDisconnected += onUserDisconnected;
		Events.instance.ChatReceived += onChatRecieved;
		Events.instance.ActionChatReceived += onActionChatRecieved;

		generalChatObjects = new List<GameObject>();

		// Si on est sur son archipel
		if (!SocialManager.instance.isVisitingFriend)
		{
			// Si on est pas encore connecté à son archipel
			if (!ServerManager.instance.islandPropertiesReady)
			{
				// Si on a déjà un canvasGroup
				if (cg != null)
				{
					cg.alpha = 0;
					cg.interactable = false;
				}

				Events.instance.IslandPropertiesReadyEvent += animChatOpening;
			}
			else
			{
				if (cg != null)
				{
					cg.alpha = 1;
					cg.interactable = true;
				}
			}
		}
		else
		{
			cg.alpha = 0;
			cg.interactable = false;
		}
	}

	private void animChatOpening()
	{

		Events.instance.IslandPropertiesReadyEvent -= animChatOpening;

		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(followCanvasGame());
		}
		else
		{
			cg.alpha = 1;
		}

		cg.interactable = true;
	}

	IEnumerator followCanvasGame()
	{
		while (cgGame.alpha < 1)
		{
			cg.alpha = cgGame.alpha;
			yield return 0;
		}

		cg.alpha = 1;
	}

	private bool allianceDetected;

	public void init(bool hasAnAlliance)
	{
		opened=false;
		isAnimating=false;
		allianceDetected = hasAnAlliance;

		if (hasAnAlliance)
		{
			// destroy all the existing chat objects to free the memory
			if (chatObjects != null && chatObjects.Count > 0) {
				for(int i = 0; i < chatObjects.Count; i ++){
					Destroy(chatObjects[i]);
				}
			}
			chatObjects=new List<GameObject>();
			notifSinceOpen=0;
			bulleNotif.SetActive(false);
			reloadConnectedAllies();
			processSavedChat();
			allianceScrollRect.verticalNormalizedPosition = 0;
			buttonAlliance.gameObject.SetActive(true);
			buttonGeneral.gameObject.SetActive(true);
			switchChat(true);
		}
		else
		{
			buttonAlliance.gameObject.SetActive(false);
			buttonGeneral.gameObject.SetActive(false);

			chatAlliancePanel.SetActive(false);
			chatGeneralPanel.SetActive(true);
			isInAlliancePanel = false;
		}
	}

	void OnDestroy()
	{
		// Unsubscription to events
		Events.instance.UserConnected -= onUserConnected;
		Events.instance.UserDisconnected -= onUserDisconnected;
		Events.instance.ChatReceived -= onChatRecieved;
		Events.instance.ActionChatReceived -= onActionChatRecieved;
		Events.instance.IslandPropertiesReadyEvent -= animChatOpening;
	}

	public void switchChat(bool toAlliance)
	{
		buttonAlliance.image.color = toAlliance ? Color.white : new Color(0.7f, 0.7f, 0.7f, 1);
		buttonGeneral.image.color = !toAlliance ? Color.white : new Color(0.7f, 0.7f, 0.7f, 1);

		chatAlliancePanel.SetActive(toAlliance);
		chatGeneralPanel.SetActive(!toAlliance);
		isInAlliancePanel = toAlliance;
	}

	public void processSavedChat()
	{
		if (ChatReceiver.instance.actions.Count>0)
		{
			noNotif = true;
			//Affichage des dernières actions en fonction du chatMaxSize
			for(int i=Mathf.Clamp(ChatReceiver.instance.actions.Count-chatMaxSize-1,0,999999);i<ChatReceiver.instance.actions.Count;i++)
			{
				switch(ChatReceiver.instance.actions[i][0])
				{
				case "connected":
					onUserConnected(ChatReceiver.instance.actions[i][1],ChatReceiver.instance.actions[i][2]);
					break;

				case "disconnected":
					onUserDisconnected(ChatReceiver.instance.actions[i][1],ChatReceiver.instance.actions[i][2]);
					break;

				case "chat":
					onChatRecieved(ChatReceiver.instance.actions[i][1],ChatReceiver.instance.actions[i][2],ChatReceiver.instance.actions[i][3]);
					break;

				case "action":
					onActionChatRecieved(ChatReceiver.instance.actions[i][1],ChatReceiver.instance.actions[i][2],ChatReceiver.instance.actions[i][3]);
					break;
				}
			}
			if(chatObjects.Count > 10) {
				for(int i = 10; i < chatObjects.Count; i ++)
					chatObjects[i].SetActive(false);
			}
			notifSinceOpen = 0;
			if(ChatReceiver.instance.notifSinceNotOnGameScene<=0)
				bulleNotif.SetActive(false);
			else
			{
				bulleNotif.SetActive(true);
				bulleCount.text = ChatReceiver.instance.notifSinceNotOnGameScene.ToString();
			}
			ChatReceiver.instance.notifSinceNotOnGameScene = 0;
			noNotif=false;
		}
	}

	public void processGeneralSavedChat()
	{
		// Affichage des messages reçus 
		if (ChatReceiver.instance.actionGeneral.Count > 0)
		{
			// Affichage des nouveaux msg du chat general reçus via le refresh 
			for (int i = 0; i < ChatReceiver.instance.actionGeneral.Count; i++)
			{
				string date = ChatReceiver.instance.actionGeneral[i][3];
				string message =ChatReceiver.instance.actionGeneral[i][2];
				string name =ChatReceiver.instance.actionGeneral[i][1];

				// on vérifie la date si elle est égale au timestamp refresh > lastRefresh
				if (!string.IsNullOrEmpty(date))
				{
					DateTime dateRefresh = DateTime.FromBinary(Int64.Parse(date));
					if ((DateTime.Compare(dateRefresh, lastRefresh) > 0) || (DateTime.Compare(dateRefresh, lastRefresh) == 0  && !name.Equals(lastName)))
					{
						this.lastName = name;
						this.lastRefresh = dateRefresh;
						onGeneralChatRecieved(name,message,date);
					}
				}
			}
		}

		// Message de prévention sur le chat
		if (firstOpening)
		{
			GameObject warningGeneral = createChatObject(ChatTypeAction.ChatType.GAMENOTIF,string.Empty, string.Empty, GameLocalization.instance.Get("chatWarning"), false);
			insertChatObject(warningGeneral, false);
			firstOpening = false;
		}
	}

	public void OnSubmit()
	{
		if (!string.IsNullOrEmpty(inputChat.text.Trim()))
		{
			string message= ProfanityFilter.instance.getNoProfanityString(inputChat.text.Trim());

			// Si on est sur l'onglet d'alliance
			if(isInAlliancePanel)
			{
				ServerManager.instance.SendChat(message);
				inputChat.text=string.Empty;
			}
			else
			{
				if (Time.time > lastPost + secondBetweenPost)
				{
					messageAllowed = 2;
				}

				if(messageAllowed>0)
				{
					ServerManager.instance.sendGeneralChat(message);

					lastRefreshGeneralChat = (Time.time-cooldownRefreshGeneralChat)+1f;

					lastPost = Time.time;
					messageAllowed--;
					inputChat.text=string.Empty;
				}
				else
				{
					// On affiche le msg de spam !
					GameObject spamGeneral = createChatObject(ChatTypeAction.ChatType.GAMEWARNING,string.Empty,string.Empty,GameLocalization.instance.Get("chatSpam").Replace("_SECONDS",((int)(secondBetweenPost-(Time.time-lastPost))+1).ToString("0")),false);
					insertChatObject(spamGeneral, false);
				}
			}
		}
	}

	public void openChat()
	{
		generalChatNotif.SetActive(false);

		if(!isAnimating)
		{
			isAnimating=true;
			opened=!opened;
			animation.Play(opened?"OpenChat":"CloseChat");
			if(opened)
			{
				ServerManager.instance.refreshGeneralChat();
				lastRefreshGeneralChat = Time.time;
				globalPanel.SetActive(opened);
				bulleNotif.SetActive(false);
				reloadConnectedAllies();

				if(allianceDetected)
				{
					buttonAlliance.gameObject.SetActive(true);
					buttonGeneral.gameObject.SetActive(true);
				}
			}
			else
			{
				buttonAlliance.gameObject.SetActive(false);
				buttonGeneral.gameObject.SetActive(false);
			}

			Invoke("chatOpened",0.5f);
		}
	}

	public void chatOpened()
	{
		if(!opened)
		{
			globalPanel.SetActive(opened);
		}

		isAnimating = false;
	}

	public void reloadConnectedAllies()
	{
		// On enleve tout les buddies
		for(int i=0;i<connectedObjects.Count;i++)
		{
			Destroy(connectedObjects[i]);
		}
		connectedObjects.Clear();

		// On met a jour la liste des alliés
		foreach(string s in AllianceManager.instance.connectedUsers)
		{
			// On définit l'alliance
			User ally = AllianceManager.instance.allies.Find(c => c.userId.Equals(s));
			if(ally!=null)
			{
				GameObject go = Instantiate(connectedObject, connectedObject.transform.position, connectedObject.transform.rotation) as GameObject;
				go.GetComponent<Text>().text = StringUtils.UppercaseFirst(ally.userDisplayName);

				ChatTypeAction tmpSelf = actions.Find(c=>c.typeAction==ChatTypeAction.ChatType.SELF);

				// Si c'est nous on change la couleur du texte
				if(ally.userId.Equals(Player.instance.userData.userId))
				{
					go.GetComponent<Text>().color = tmpSelf.actionColor;
				}

				go.transform.SetParent(connectedAllianceParent);
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				connectedObjects.Add(go);
			}
		}
	}

	#region Chat

	private void insertChatObject(GameObject chatObject, bool toAlliance)
	{
		chatObject.transform.SetParent(toAlliance? chatAllianceParent : chatGeneralParent);
		chatObject.transform.localScale = Vector3.one;
		chatObject.transform.localPosition = Vector3.zero;

		var chatObjectsList = toAlliance ? chatObjects : generalChatObjects;

		// On le met en première position systématiquement
		chatObjectsList.Insert(0,chatObject);

		//On replace tous les chats les uns en dessous des autres
		for(int i=0;i<chatObjectsList.Count;i++)
		{
		   chatObjectsList[i].transform.SetAsFirstSibling();

		   if (i >= (toAlliance ? chatMaxSize : chatGeneralMaxSize))
		   {
				Destroy(chatObjectsList[i]);
				chatObjectsList.RemoveAt(i);
				break;
		   }
		}
	}

	private GameObject createChatObject(ChatTypeAction.ChatType type, string time, string name , string message, bool isAllianceMessage, int idFanion = -1, string color = "", string allianceName = "")
	{
		GameObject chatObj = Instantiate(type.ToString().Contains("REWARD") ? rewardObject : chatObject, chatObject.transform.position, chatObject.transform.rotation) as GameObject;
		ChatObject cObj  = chatObj.GetComponent<ChatObject>();

		//type n'est pas un reward
		if(!type.ToString().Contains("REWARD"))
		{
			// Si on est dans l'alliance
			if(isAllianceMessage)
			{
				cObj.menuAccessible = true;
				cObj.dateAndName.text = "<color=#CCCCCC><size=13>["+getTimeLabel(time)+"]</size></color> "+name;
				cObj.username=name;

				cObj.fanion.enabled = false;
				cObj.alliance.text = string.Empty;
			}
			else // On est dans le général
			{
				cObj.menuAccessible = true;
				cObj.dateAndName.text = "<color=#CCCCCC><size=13>["+getTimeLabel(time)+"]</size></color> "+name;
				cObj.username = name;

				if (idFanion >= 0 && !string.IsNullOrEmpty(color))
				{
					cObj.fanion.sprite = AllianceManager.instance.getSpriteAvailableFlag(idFanion);
					cObj.fanion.color = AllianceManager.instance.getColorFromHexCode(color);
					cObj.alliance.text = allianceName;
				}
				else
				{
					cObj.fanion.sprite = AllianceManager.instance.neutralFlag;
					cObj.fanion.color = BoatsManager.instance.NeutralColor;
					cObj.alliance.text = GameLocalization.instance.Get("neutral");
				}
			}
		}
		else
		{
			cObj.menuAccessible = false;
			if (type == ChatTypeAction.ChatType.REWARDITEM)
			{
				cObj.fanion.sprite = GUIContentManager.instance.getSprite("icondiamond02");
			}
			else
			{
				cObj.fanion.sprite = GUIContentManager.instance.getRewardSprite("iconcup_" + name);
			}

			// Si c'est le premier a avoir une medaille on affiche les le 2ieme sprite
			if(type!=ChatTypeAction.ChatType.REWARDFIRST)
			{
				cObj.fanionBis.enabled = false;
			}

		}

		cObj.chatMessage.text = message;

		ChatTypeAction tmp = actions.Find(c=>c.typeAction==type);

		if(tmp!=null)
		{
			// On désactive le nom de l'expediteur
			if(!tmp.displayName)
			{
				cObj.menuAccessible = false;

				if (type != ChatTypeAction.ChatType.GAMENOTIF && type != ChatTypeAction.ChatType.GAMEWARNING)
				{
					cObj.chatMessage.fontSize = 17;
					cObj.chatMessage.text = " - "+cObj.chatMessage.text;
				}
				cObj.dateAndNameObj.SetActive(false);

				// On supprime les lignes sup et inf
				cObj.top.gameObject.SetActive(false);
				cObj.bot.gameObject.SetActive(false);
			}

			// Couleur de l'action
			cObj.chatMessage.color = tmp.actionColor;
		}

		return chatObj;
	}

	private void onActionChatRecieved(string action, string datas, string date = "")
	{
		if(SocialManager.instance.isVisitingFriend)
		{
			return;
		}

		if(!Enum.IsDefined(typeof(ChatReceiver.ChatActions),action))
		{
			return;
		}

		ChatReceiver.ChatActions actionEnum = (ChatReceiver.ChatActions)Enum.Parse(typeof(ChatReceiver.ChatActions), action);
		string actionTxt  = GameLocalization.instance.Get("ChatAction_"+action).Replace("_USERNAME", StringUtils.UppercaseFirst(datas.Split('|')[0]));
		ChatTypeAction.ChatType type = ChatTypeAction.ChatType.ACTIONS;

		string rewardName = string.Empty;

		switch(actionEnum)
		{
			case ChatReceiver.ChatActions.BoatLost: //"boatlost"
			type=ChatTypeAction.ChatType.BADACTION;
			actionTxt  = GameLocalization.instance.Get("ChatAction_"+action+"_"+datas.Split('|')[2]).Replace("_USERNAME", StringUtils.UppercaseFirst(datas.Split('|')[0])).Replace("_OPPONENT", StringUtils.UppercaseFirst(datas.Split('|')[1]));
			break;

			case ChatReceiver.ChatActions.BuildingFinished: //"buildingfinished"
			actionTxt = actionTxt.Replace("_BUILDING",GameLocalization.instance.Get("Research_"+datas.Split('|')[1]+"_Title")).Replace("_LEVEL",datas.Split('|')[2]);
			break;

			case ChatReceiver.ChatActions.Jackpot: //"jackpot"
			type=ChatTypeAction.ChatType.GOODACTION;
			break;

			case ChatReceiver.ChatActions.JoinAlliance: //"joinalliance"
			type=ChatTypeAction.ChatType.GOODACTION;
			break;

			case ChatReceiver.ChatActions.LeaveAlliance: //"leavealliance"
			type=ChatTypeAction.ChatType.BADACTION;
			break;

			case ChatReceiver.ChatActions.KickAlliance: //"kickalliance"
			type=ChatTypeAction.ChatType.BADACTION;
			break;

			case ChatReceiver.ChatActions.LevelUp: //"levelup"
			actionTxt = actionTxt.Replace("_LEVEL",datas.Split('|')[1]);
			break;

			case ChatReceiver.ChatActions.ResearchFinished: //"researchfinished"
			actionTxt = actionTxt.Replace("_RESEARCH",GameLocalization.instance.Get("Research_"+datas.Split('|')[1]+"_Title")).Replace("_LEVEL",datas.Split('|')[2]);
			break;

			case ChatReceiver.ChatActions.MissionComplete: //"missioncomplete"
			type=ChatTypeAction.ChatType.REWARD;
			rewardName=datas.Split('|')[2];
			actionTxt = actionTxt.Replace("_MISSION",GameLocalization.instance.Get("Challenge_"+datas.Split('|')[1]+"_Title")).Replace("_MEDAL",GameLocalization.instance.Get("Challenge_medal_"+datas.Split('|')[2]));
			break;

			case ChatReceiver.ChatActions.MissionCompleteFirst: //"missioncompletefirst"
			type=ChatTypeAction.ChatType.REWARDFIRST;
			rewardName=datas.Split('|')[2];
			actionTxt = actionTxt.Replace("_MISSION",GameLocalization.instance.Get("Challenge_"+datas.Split('|')[1]+"_Title")).Replace("_MEDAL",GameLocalization.instance.Get("Challenge_medal_"+datas.Split('|')[2]));
			break;

			case ChatReceiver.ChatActions.Revenge: //"revenge"
			type=ChatTypeAction.ChatType.GOODACTION;
			actionTxt = GameLocalization.instance.Get("ChatAction_"+action+"_"+datas.Split('|')[3]).Replace("_NAME", StringUtils.UppercaseFirst(datas.Split('|')[0])).Replace("_SAFE", StringUtils.UppercaseFirst(datas.Split('|')[1])).Replace("_ENEMY", StringUtils.UppercaseFirst(datas.Split('|')[2]));
			break;

			case ChatReceiver.ChatActions.RevengeFailed: //"revengefailed"
			type=ChatTypeAction.ChatType.BADACTION;
			actionTxt = GameLocalization.instance.Get("ChatAction_"+action+"_"+datas.Split('|')[3]).Replace("_NAME", StringUtils.UppercaseFirst(datas.Split('|')[0])).Replace("_SAFE", StringUtils.UppercaseFirst(datas.Split('|')[1])).Replace("_ENEMY", StringUtils.UppercaseFirst(datas.Split('|')[2]));
			break;

			case ChatReceiver.ChatActions.AskRevenge: //"askrevenge"
			actionTxt = actionTxt.Replace("_SAFE", datas.Split('|')[1]).Replace("_ENEMY", datas.Split('|')[2]);
			break;

			case ChatReceiver.ChatActions.ItemBrought: //"itembrought"
			actionTxt = actionTxt.Replace("_USERNAME", datas.Split('|')[0]).Replace("_DIAMONDS", datas.Split('|')[1]);
			type=ChatTypeAction.ChatType.REWARDITEM;
			break;
		}

		GameObject actionAlliance = createChatObject(type,date,rewardName,actionTxt,true);
		insertChatObject(actionAlliance.gameObject, true);

		if(!opened && !Player.instance.userData.userDisplayName.Equals(datas.Split('|')[0]))
		{
			notifSinceOpen ++;
			bulleNotif.SetActive(true);
			bulleCount.text = notifSinceOpen.ToString();
		}
	}

	private void onGeneralChatRecieved(string name, string message, string date="")
	{
		if(SocialManager.instance.isVisitingFriend)
		{
			return;
		}

		//name|idfanion(|couleurfanion|alliance)
		string[] names = name.Split('|');
		string username = names[0].Trim(' '); //Pseudo
		int idFanion = -1;
		if (names.Length > 1 && !string.IsNullOrEmpty(names[1]))
		{
			idFanion = int.Parse(names[1]);
		}
		string colorFanion = string.Empty;
		if (names.Length > 2 && !string.IsNullOrEmpty(names[2]))
		{
			colorFanion = names[2];
		}
		string allianceName = string.Empty;
		if (names.Length > 3 && !string.IsNullOrEmpty(names[3]))
		{
			allianceName = names[3];
		}

		GameObject generalMessage = createChatObject((username.Equals(Player.instance.userData.userDisplayName))? ChatTypeAction.ChatType.SELF : ChatTypeAction.ChatType.NORMAL, date, username, message, false,idFanion, colorFanion, allianceName);
		insertChatObject(generalMessage.gameObject, false);
	}

	private void onChatRecieved(string name, string message, string date="")
	{
		if(SocialManager.instance.isVisitingFriend)
		{
			return;
		}

		GameObject actionAlliance = createChatObject((name.Equals(Player.instance.userData.userDisplayName))? ChatTypeAction.ChatType.SELF : ChatTypeAction.ChatType.NORMAL, date, name, message, true);
		insertChatObject(actionAlliance.gameObject, true);

		//bulleNotif pour le chat d'alliance
		if(!opened)
		{
			notifSinceOpen++;
			bulleNotif.SetActive(true);
			bulleCount.text = notifSinceOpen.ToString();
		}
	}

	private void onUserConnected(string name, string date="")
	{
		if(SocialManager.instance.isVisitingFriend)
		{
			return;
		}

		string message = GameLocalization.instance.Get("UserConnected").Replace("_USERNAME",StringUtils.UppercaseFirst(name));
		GameObject actionAlliance = createChatObject(ChatTypeAction.ChatType.CONNECTION,date,name,message,true);
		insertChatObject(actionAlliance.gameObject, true);

		if(!noNotif) TipPopupReceiver.instance.onFriendJoin(name);

		// On met à jour les alliés connectés
		Invoke("reloadConnectedAllies",0.2f);
	}

	private void onUserDisconnected(string name, string date="")
	{
		if(SocialManager.instance.isVisitingFriend)
		{
			return;
		}

		string message = GameLocalization.instance.Get("UserDisconnected").Replace("_USERNAME",StringUtils.UppercaseFirst(name));
		GameObject actionAlliance = createChatObject(ChatTypeAction.ChatType.CONNECTION,date,name,message,true);
		insertChatObject(actionAlliance.gameObject, true);

		// On met à jour les alliés connectés
		Invoke("reloadConnectedAllies",0.2f);
	}

	#endregion

	#region Other

	public string getTimeLabel(string date)
	{
		if (string.IsNullOrEmpty(date)) return DateTime.Now.ToShortTimeString();
		return DateTime.FromBinary(Int64.Parse(date)).ToShortTimeString();
	}

	#endregion
}
