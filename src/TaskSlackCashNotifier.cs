/*
 * Periodically scans recently ended sessions for item purchases and posts one Slack message per
 * purchase. Update starts a run taskAwait seconds after the previous one ended. getEverySession
 * pages the "Sessions" table by end date down to the checkpoint dateLastSession. processIP picks
 * each session's ItemBought actions and calls sendNotif, which loads the buyer's "Users" record
 * and starts sendIPNotif; that coroutine geolocates the session IP and posts the formatted
 * message. The run ends when processIP finishes, while notifications still in flight complete
 * afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using PlayerIOClient;

/// <summary>
/// Serializable so a list can be edited in the inspector; pairs a country name with an emote string
/// for findEmote.
/// </summary>
[Serializable]
public class CountryFlagEmote{
	public string country;
	public string emote;
}

public class TaskSlackCashNotifier : LocalTask
{
	public float taskAwait;
	private float timeStart;
	private float timeSinceLastUpdate;
	private bool isRunning = false;
	private DateTime dateLastSession;

	private List<Session> sessionToArchive;
	public List<CountryFlagEmote> countryEmotes;
	/// <summary>
	/// Indexed by getIndex, which returns 0 to 12, so it needs at least 13 entries, with index 0
	/// used for unrecognised items.
	/// </summary>
	public string [] diamondPackDesc;

	private DateTime currentDateMax;	
	
	/// <summary>
	/// Holds the first result's end date until processIP copies it into dateLastSession;
	/// lastSessionMarked keeps later pages from replacing it.
	/// </summary>
	private DateTime nextDateLastSession;
	private	bool lastSessionMarked;
	
										
	
	/// <summary>
	/// Id of the previous run's first session; checkSessionSent is true when this run starts with
	/// the same one.
	/// </summary>
	private string lastSessionSent;
	private	bool checkSessionSent;
	
	/// <summary>
	/// Id of the latest session whose purchases were handled; purchases in a session with this id
	/// are not posted again.
	/// </summary>
	private string lastPayment = string.Empty; 
	

	// Use this for initialization
	void Start ()
	{
			base.Start ();
			// Backdating lets the first run start on the first connected frame unless taskAwait
			// exceeds 10000 s.
			timeStart = Time.time - 10000f;
			isRunning = false;
			
			sessionToArchive = new List<Session>();

			// The first run only considers sessions ending after today's UTC midnight.
			this.dateLastSession = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
			this.nextDateLastSession = this.dateLastSession;
	}

	// Update is called once per frame
	void Update ()
	{
		if (AdministrationManager.instance.connected && AdministrationManager.instance.pioclient != null && AdministrationManager.instance.pioconnection != null) {
				// Example: taskAwait 120, last run started at t=10 and took 3 s, so the next run
				// starts after t=133.
				if (Time.time > timeStart + taskAwait + timeSinceLastUpdate && !isRunning) {
						Debug.Log ("is running");
						
						if (SlackCashNotifierManager.instance != null) 
						{
							SlackCashNotifierManager.instance.nextNashNotification.text = "In progress...";
						}
						
						isRunning = true;

						taskBegun ();
						this.timeStart = Time.time;				
						// Resets paging state before getEverySession, whose callback reads these
						// fields.
						this.currentDateMax = DateTime.MaxValue;
						
						this.sessionToArchive.Clear();
						
						this.timeSinceLastUpdate = 0;
						lastSessionMarked = false;
						getEverySession();
				}
			
				if(isRunning)
				{
					timeSinceLastUpdate += Time.deltaTime;
				}
				else 
				{
					if (SlackCashNotifierManager.instance != null) 
					{
						// Seconds until the next run, rounded to whole numbers.
						SlackCashNotifierManager.instance.nextNashNotification.text = Mathf.Abs (Time.time - (timeStart + taskAwait + timeSinceLastUpdate)).ToString ("0") + "s";
					}
				}
		}
	}

	#region localization
	public void getEverySession()
	{
			Debug.Log ("get between : " + currentDateMax.ToString() + " and " + dateLastSession.ToString());
			// Loads at most 1000 sessions between currentDateMax and dateLastSession on the
			// "byEndDate" index.
			AdministrationManager.instance.pioclient.BigDB.LoadRange ("Sessions", "byEndDate",null,this.currentDateMax, dateLastSession, 1000, delegate(DatabaseObject[] results) {
					if(results.Length==0)
					{
						StartCoroutine(processIP(this.sessionToArchive));
					}
					else
					{
						Debug.Log ("Found : " + results.Length + " sessions");
						
						// Clamp limits a full page to indices 0 to 998; index 999 gives the next
						// page's bound.
						for(int i=0;i<Mathf.Clamp(results.Length,1,999);i++)								
						{
							Session s = new Session(results[i]);
							
							
							if(i == 0 && !lastSessionMarked)
							{
									nextDateLastSession = s.endDate;
									
									checkSessionSent = (this.lastSessionSent == s.sessionId);
									this.lastSessionSent = s.sessionId;
									lastSessionMarked = true;
							}
							
							sessionToArchive.Add(s);
					    }
						
						// A full page triggers another page below the 1000th result's end date; a
						// short page starts processing.
						if(results.Length>=1000)
						{
							currentDateMax = (new Session(results[999])).endDate;
							this.getEverySession();
						}
						else
						{
							StartCoroutine(processIP(this.sessionToArchive));
						}
					}
					
			}, delegate(PlayerIOError error) {
					// A failed load drops the partial list and ends the run; the checkpoint does
					// not move.
					Debug.Log (error.Message);
					this.sessionToArchive.Clear();
					taskEnded();
					isRunning = false;
			});
	}
	
	public IEnumerator processIP(List<Session> sessionsList)
	{
			SlackCashNotifierManager.instance.cashNotifierStatus.text = string.Empty;
			
			// The checkpoint advances before scanning, so the next run looks only past this run's
			// newest end date.
			this.dateLastSession = nextDateLastSession;

			Debug.Log ("Check payment");
			
			int counter = 0;
			
			if (this.checkSessionSent)
			{
					// Removes the session already scanned in the previous run.
					sessionsList.RemoveAll(c => c.sessionId == this.lastSessionSent);
			}
			
			yield return 0;
			
			int counterCash = 0;
			foreach(Session ses in sessionsList)
			{
						// Every ItemBought action in the session yields its own notification.
						List<ActionSession> purchases = ses.actionsSession.FindAll(c => c.action==ActionSession.Actions.ItemBought);
						
							if(purchases.Count>0)	
							{
									foreach(ActionSession purchase in purchases)
									{
											if(purchase!=null && ses.sessionId!=this.lastPayment)
											{
												// The first action value selects the description,
												// e.g. a value containing "diamondpack3" gives index
												// 4.
												sendNotif(diamondPackDesc[getIndex(purchase.actionValues[0])], ses.userId, ses.ipAdress);
												counterCash++;
											}
								  	}
							  	// Marks the whole session done even when several purchases were
							  	// posted from it.
							  	this.lastPayment = ses.sessionId;
							}
				
					counter++;
					
					if((counter) % 1000 == 0)
					{
						Debug.Log ("treated : " + counter + " / " + sessionsList.Count);
					}
					
					yield return 0;
			}
			
			Debug.Log (counterCash + " notifs sent");
		
			yield return 0;
			
			taskEnded();
		
			Debug.Log ("End");

			sessionToArchive.Clear();
			isRunning = false;
			
			// counter counts sessions left after removal, so zero means nothing new was scanned.
			if (counter > 0) 
			{
					if(SlackCashNotifierManager.instance != null)
					{
						SlackCashNotifierManager.instance.cashNotifierStatus.text = "Last cash check done in " + this.timeSinceLastUpdate.ToString ("0.0") + "s";
					}
			} else {
				if(SlackCashNotifierManager.instance != null)
				{
					SlackCashNotifierManager.instance.cashNotifierStatus.text = "No new sessions, no data sent\n";
				}
			}
			
	}
	
	private void sendNotif(string diamondPackDesc, string userId, string ip)
	{
		// Fallback values used when the user load fails or finds no record; englishCount renders
		// -1 as "-1th".
		string userName = "???";
		int buyCount = -1;
		int hourOfPlay = -1;
		// Both the success and the error callbacks start sendIPNotif, so a notification is
		// attempted even without user data.
		AdministrationManager.instance.pioclient.BigDB.Load("Users", userId, delegate(DatabaseObject result) {
					if (result != null) {	
						userName = result.GetString ("userDisplayName", "???");
						
						DatabaseArray arrayItem = result.GetArray("usedItems");
						
						buyCount = 0;
						
						if(arrayItem != null)
						{
							foreach ( DatabaseObject o in arrayItem)
				    		{
				    			if(o != null)
				    			{
				    				// The purchase count is the sum of "quantity" over all
				    				// usedItems entries.
				    				buyCount += o.GetInt("quantity", 0);
				    			}
				    		}
						}
						
						// connectionTime is divided by 3600 and incremented, e.g. 5400 gives 1 + 1
						// = 2, shown as "2nd" hour.
						hourOfPlay = (int)(result.GetDouble("connectionTime", 0)/3600d)+1;
					}
				
					StartCoroutine(sendIPNotif(diamondPackDesc, userId, userName, buyCount, hourOfPlay, ip));
		},delegate(PlayerIOError value){
			
			StartCoroutine(sendIPNotif(diamondPackDesc, userId, userName, buyCount, hourOfPlay, ip));
						
		});
	}
	
	private IEnumerator sendIPNotif(string diamondPackDesc, string userId, string userName,int buyCount, int hourOfPlay, string ip)
	{
			// An empty display name stops the notification without posting.
			if(string.IsNullOrEmpty(userName))
			{
				yield break;
			}
				
			// With no IP address nothing is posted.
			if(string.IsNullOrEmpty(ip))
			{

			}
			else
			{
				
						string geoIpUrl = "http://geoip.nekudo.com/api/"+ip;
					
				    	WWW geoIpLookup = new WWW(geoIpUrl);
						yield return geoIpLookup; // Wait until the download is done)
					
						if(geoIpLookup.error != null)
						{
							Debug.Log(geoIpLookup.error + " : " + ip);
							// A failed lookup still posts, with "somewhere in the world" as the
							// place.
							SlackPoster.instance.postOnSlack("TW Shop", "*" + userName + "* has purchased his " + englishCount(buyCount) + " item :\n" + diamondPackDesc + " during his " + englishCount(hourOfPlay) + " hour somewhere in the world :earth_americas:",":moneybag:");
						}
						else
						{
							string emote = string.Empty;
							
							IPInfos location = new IPInfos();
							location.setIPInfo(geoIpLookup.text, IPInfos.IPProvider.nekudo);
							
							string city = string.Empty;
							if(!string.IsNullOrEmpty(location.city))
							{
								city = location.city;
							}
							string country = string.Empty;
							if(!string.IsNullOrEmpty(location.country))
							{
								country = location.country;
							}

								
								// Place phrase: city and country give "in City (Country)" with a
								// flag built from the lowercased country code; country only gives
								// "somewhere in Country"; neither gives "somewhere in the world";
								// a city without a country gives the alien emote.
								string fcity = "unk. city";
								string fcountry = "unk. country";
					
								if(!string.IsNullOrEmpty(city))
								{
									fcity = "in "+fcity.Replace("unk. city",city);
								}
								else
								{
									fcity = "somewhere in";
								}
								 
								 
								if(!string.IsNullOrEmpty(country))
								{
									fcountry = fcountry.Replace("unk. country",country);
									emote = ":flag-"+location.countryCode.ToLower()+":";
									
									if(!string.IsNullOrEmpty(city))
									{
										fcountry = "(" + fcountry + ")";
									}
								}
								else
								{
										if(string.IsNullOrEmpty(city))
										{
												fcountry = "the world";
												emote = ":earth_americas:";
										} else {
												fcountry = "(Not sure if earthling)";
												emote = ":alien:";
										}
								}
							
							SlackPoster.instance.postOnSlack("TW Shop", "*" + userName + "* has purchased his " + englishCount(buyCount) + " item :\n" + diamondPackDesc + " during his " + englishCount(hourOfPlay) + " hour "+fcity+ " " + fcountry + " " + emote,":moneybag:");
						}
			}
	}
	
	/// <summary>
	/// The suffix depends on the whole number's string, so only exactly 1, 2 and 3 get st, nd and
	/// rd, while 11, 21 and 22 all get "th".
	/// </summary>
	public string englishCount(int count)
	{
			string countString = count.ToString();
			string add = string.Empty;
			switch(countString)
			{
				case "1":
					add = "st";
					break;
				case "2":
					add = "nd";
					break;
				case "3":
					add = "rd";
					break;
				default:
					add = "th";
					break;
			}
			return countString + add;
	}
	
	public string findEmote(string country)
	{
			// Matches the country case-insensitively after trimming spaces at both ends; with no
			// match the earth emote is returned.
			CountryFlagEmote cfe = countryEmotes.Find(c => c.country.ToLower().Trim(new char[]{' '}).Equals(country.ToLower().Trim(new char[]{' '})));
			
			if(cfe != null)
			{
				return cfe.emote;
			}
			else
			{
					return ":earth_americas:";
			}
	}
	
	/// <summary>
	/// Checks substrings in this order and returns on the first match, so diamondpack3 maps to 4
	/// and diamondpack4 to 3; anything unmatched returns 0.
	/// </summary>
	public int getIndex(string item){
		if(item.Contains("diamondpack1"))
			return 1;
		
		if(item.Contains("diamondpack2"))
			return 2;
		
		if(item.Contains("diamondpack3"))
			return 4;
		
		if(item.Contains("diamondpack4"))
			return 3;
		
		if(item.Contains("diamondpack5"))
			return 5;
		
		if(item.Contains("bundlepack1a"))
			return 6;
		
		if(item.Contains("bundlepack2"))
			return 7;
		
		if(item.Contains("bundlepack3"))
			return 8;
		
		if(item.Contains("bundlepackpayer1"))
			return 9;
		
		if(item.Contains("bundlepackpayer2"))
			return 10;
		
		if(item.Contains("bundlepackpayer3"))
			return 11;
		
		if(item.Contains("bundlepackrecur1"))
			return 12;
		
		return 0;
	}
	#endregion
}
