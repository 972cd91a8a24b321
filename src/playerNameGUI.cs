/*
 * Lets a new player pick a display name: Start proposes a default from the device name, or from
 * UTC time digits turned into syllables, and a social username replaces it once Google Play or
 * Game Center initializes. OnSubmit and confirm run checkName, which rejects names locally or asks
 * the server whether the name is taken; a free name is kept in kingNameOkString so confirm can
 * post it. A taken name opens a second panel that fills NameSelector slots with server-checked
 * variants one at a time, and the popup closes when the server reports the display name changed.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using System.Collections.Generic;

public class playerNameGUI : MonoBehaviour {
	public InputField playerName;
	public Text callback;
	public GameObject arrow;
	public GameObject postingButton;

	public GameObject secondPanel;
	public List<NameSelector> nameSelectors;

	public GameObject loadingNames;

	/// <summary>
	/// confirm posts only when the checked name still equals the input text, so editing after a
	/// check forces a new check.
	/// </summary>
	private bool kingNameOk;

	/// <summary>
	/// Its parity makes loadAnotherName alternate between digit and syllable suffixes.
	/// </summary>
	private int countTry;

	/// <summary>
	/// Ten entries each, so any digit 0 to 9 indexes them; even positions take consonne and odd
	/// positions voyelle.
	/// </summary>
	private string[] consonne = new string[]{"k","s","d","m","p","l","n","t","v","r"};
	private string[] voyelle = new string[]{"a","e","i","o","u","y","oy","ey","oi","ay"};

	private string kingNameOkString = string.Empty;

	/// <summary>
	/// Lets server answers for an older search be ignored once the player searches another name.
	/// </summary>
	private string currentNameInSearch = string.Empty;
		
	void Start()
	{
		Events.instance.ServerMessageReceivedEvent += displayServerMessage;
		Events.instance.UserDisplayNameChangedEvent += nameOk;

		callback.text = string.Empty;

		//On met un pseudo par défaut
		if (!string.IsNullOrEmpty(SystemInfo.deviceName) && !(SystemInfo.deviceName.ToLower().Contains ("unknown"))) 
		{
			string deviceName = SystemInfo.deviceName.Trim();

			if (deviceName.Length > 15) {
				playerName.text = deviceName.Substring (0, 15);
			} else if (deviceName.Length > GameLocalization.instance.Get ("KingChooseName").ToLower ().Length + 1) {
				playerName.text = deviceName;
			} else {
				playerName.text = GameLocalization.instance.Get ("KingChooseName").ToLower () + " " + deviceName;
			}

		} else {
			System.DateTime currentTime = System.DateTime.UtcNow;
			// Builds a digit string from the second, hour, minute, day of year and the fourth
			// character of the year, which getComplement turns into letters.
			string temp = currentTime.Second.ToString("00") + currentTime.Hour.ToString("00") + currentTime.Minute.ToString("00") + currentTime.DayOfYear.ToString("000") + currentTime.Year.ToString().Substring(3,1);
			
			
			
			//On tire un complement(en partant des parties les plus  variantes vers celles qui se repetent le plus
			playerName.text =  GameLocalization.instance.Get ("KingChooseName").ToLower () + " " + getComplement (temp.ToCharArray ()).ToString ();

			// The prefixed default can exceed the 15-character limit checkName enforces, so it is
			// cut here.
			if (playerName.text.Length > 15) {
				playerName.text = playerName.text.Substring (0, 15);
			}
		}
	
		SocialManager.instance.loginGooglePlayServices ();
	
		StartCoroutine (checkGameCenterUsername ());
	}
	
	private IEnumerator checkGameCenterUsername()
	{
		// Polls each frame until either social flag is set, then applies the same length rules as
		// the device name to the social username.
		while(!SocialManager.instance.gameCenterInit && !SocialManager.instance.googlePlayGamesInit)
		{
			yield return 0;
		}
	
		string usernameSocial = SocialManager.instance.getSocialUsername();

		if(!string.IsNullOrEmpty(usernameSocial))
		{
			if (usernameSocial.Length > 15) 
			{
				playerName.text = usernameSocial.Substring (0, 15);
			} 
			else if (usernameSocial.Length > GameLocalization.instance.Get ("KingChooseName").ToLower ().Length + 1) 
			{
				playerName.text = usernameSocial;
			} 
			else 
			{
				playerName.text = GameLocalization.instance.Get ("KingChooseName").ToLower () + " " + usernameSocial;
			}
		}

	}

	
	public string getComplement(char[] charTab)
	{
		string resultStr = string.Empty;

		for (int i = 0; i < charTab.Length; i++)
		{
			int result = 0;

			// Non-digit characters add nothing but still advance i, so parity follows position;
			// "0714" gives k, ey, s, u, that is "keysu".
			if (int.TryParse(charTab[i].ToString(), out result))
			{
				resultStr += (i % 2 == 0 ? consonne : voyelle)[result];
			}
		}

		return resultStr;
	}

	public void OnSubmit()
	{
		playerName.text = playerName.text.Trim ();

		StartCoroutine (checkName ());

		arrow.gameObject.SetActive (false);
	}

	/// <summary>
	/// callConfirmAfter is true when called from confirm, so a free name gets posted as soon as the
	/// server answers.
	/// </summary>
	private IEnumerator checkName(bool callConfirmAfter = false)
	{
		kingNameOk = false;
		
		callback.text = string.Empty;

		playerName.text = playerName.text.Trim ();
		
		if (callConfirmAfter) 
		{
			callback.text = GameLocalization.instance.Get ("SearchName");
		}
		
		// Checks in order: starting with "simple", profanity, over 15 characters, the letter-digit
		// word pattern, then the server.
		if (playerName.text.StartsWith ("simple")) 
		{
			callback.text = GameLocalization.instance.Get("nameWithSimple");
			postingButton.SetActive(false);
		}
		else if(ProfanityFilter.instance.isProfanityString (playerName.text.Trim ()))
		{
			TutorialManager.instance.askProfanity();
			postingButton.SetActive (false);
		}
		else if (playerName.text.Length <= 15) 
		{
			if (Regex.Match (playerName.text.Trim (), "^[a-zA-Z0-9]+( [a-zA-Z0-9]+)*$").Success)
			{
				//server request to check if user already exists
				ServerManager.instance.checkIfUserDisplayNameExists (playerName.text.ToLower (), delegate {
					kingNameOk = true;
					kingNameOkString = playerName.text;
					if (callConfirmAfter) 
					{
						confirm();
					}
				}, delegate {
					
					openSecondPanel(playerName.text);
					
					callback.text = GameLocalization.instance.Get("ServerMessage_28"); ;
					postingButton.SetActive (false);
				});
				
				// Waits one frame only; the server answer arrives later through the callbacks.
				// Local rejections wait 0.1 seconds before showing their message.
				yield return 0;
			} 
			else 
			{
				yield return new WaitForSeconds (0.1f);
				callback.text = GameLocalization.instance.Get("alphanum");
				postingButton.SetActive (false);
			}
		} 
		else 
		{
			yield return new WaitForSeconds (0.1f);
			callback.text = GameLocalization.instance.Get("playernametoolong");
			postingButton.SetActive (false);
		}
	}

	public void confirm()
	{
		arrow.gameObject.SetActive (false);
		
		// Anything but a checked, unchanged name starts a new check that calls confirm back once
		// the name proves free.
		if (kingNameOk && kingNameOkString.Equals(playerName.text))
		{
			secondPanel.SetActive(false);
			postingButton.SetActive (true);
			callback.text = GameLocalization.instance.Get("Posting");
			ServerManager.instance.sendChangeUserDisplayName (playerName.text);
		}
		else
		{
			callback.text = GameLocalization.instance.Get ("SearchName");
			StartCoroutine (checkName (true));

			postingButton.SetActive (true);
		}
	}

	public void displayServerMessage(int errorId , string message)
	{
		// Only server message ids 28 and 29 are shown; other ids are ignored.
		if (errorId.Equals (28)) 
		{
			callback.text = GameLocalization.instance.Get("ServerMessage_28");
		}

		if (errorId.Equals (29)) 
		{
			callback.text = GameLocalization.instance.Get("ServerMessage_29");
		}
	}

	public void nameOk(string name)
	{
		close ();
	}

	IEnumerator displayMessageRoutine(string message, UILabel callback)
	{
		callback.text = message;
		yield return new WaitForSeconds(3f);
		callback.text = string.Empty;
	}

	private void close()
	{
		GUIManager.instance.hideUIElement (gameObject.name, false, false);
	}

	void OnDestroy()
	{
		Events.instance.ServerMessageReceivedEvent -= displayServerMessage;
		Events.instance.UserDisplayNameChangedEvent -= nameOk;
	}

	public void goToConnect()
	{
		// Opens the options popup and switches its tab manager to the Connection tab.
		GameObject option = GUIManager.instance.displayUIElement ("OptionPopup", true);
		menuPopup mp = option.GetComponent<menuPopup> ();
		mp.ongletManager.changeOngletById ("Connection");
	}

	public void openSecondPanel(string nameToSearch)
	{
		secondPanel.SetActive (true);
		loadingNames.SetActive (true);

		// Hides every selector so suggestions refill the slots from the first.
		foreach (NameSelector ns in nameSelectors) 
		{
			ns.gameObject.SetActive(false);
		}

		currentNameInSearch = nameToSearch;

		loadAnotherName (nameToSearch);
		countTry = 0;
	}

	public void loadAnotherName(string nameToSearch)
	{
		string proposition = nameToSearch;

		// Names of 14 or more characters keep 13 and add two digits. Shorter ones get room 14
		// minus length, capped at 7: even tries or room of 1 add digits, odd tries add alternating
		// syllables, and the loop bound is redrawn on each pass. A 13-character name has room 1,
		// so exactly one digit is added, giving 15 characters with the space.
		if (nameToSearch.Length >= 14) 
		{
			proposition = nameToSearch.Substring(0, 13) + Random.Range(0,100).ToString("00");
		} 
		else 
		{
			int restantCaractere = 14 - nameToSearch.Length;
		
			if(restantCaractere > 7)
			{
				restantCaractere = 7;
			}

			string complementTemp = string.Empty;

			if(countTry % 2 == 0 || restantCaractere <= 1)
			{
				for(int i = 0; i< Random.Range(1,restantCaractere + 1); i++)
				{
					complementTemp += Random.Range(0,10).ToString();
				}
			}
			else
			{
				for(int i = 0; i< Random.Range(2,restantCaractere + 1); i++)
				{
					complementTemp += (i%2==0?consonne : voyelle)[Random.Range(0,10)];
				}
			}

			proposition = StringUtils.UppercaseFirst(nameToSearch) + " " + StringUtils.UppercaseFirst(complementTemp);
		}

		// A free proposition fills the first inactive selector and triggers the next search,
		// ending when no slot is free; a taken one is retried with a new random suffix, and both
		// paths stop once the search name changes.
		ServerManager.instance.checkIfUserDisplayNameExists (proposition.ToLower (), delegate 
		{
				Debug.Log(nameToSearch + "|" + currentNameInSearch);
				//sinon c'est que le joueur à changé de pseudo depuis mais que le serveur prend du temps à traiter 
				if(nameToSearch.Equals(currentNameInSearch))
				{
					loadingNames.SetActive (false);

					NameSelector tempSelector = null;

					foreach (NameSelector ns in nameSelectors) 
					{
						if(!ns.gameObject.activeInHierarchy)
						{
							tempSelector = ns;
							break;
						}
					}
	
					if(tempSelector != null)
					{
						tempSelector.nameText.text = proposition;
						tempSelector.gameObject.SetActive(true);

						countTry++;
						loadAnotherName(nameToSearch);
					}
				}
			}, 
			delegate 
		{
				//sinon c'est que le joueur à changé de pseudo depuis mais que le serveur prend du temps à traiter 
				if(nameToSearch.Equals(currentNameInSearch))
				{
					loadAnotherName(nameToSearch);
				}

		});
	}

}
