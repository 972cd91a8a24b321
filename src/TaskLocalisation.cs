/*
 * Periodically, while the admin connection is up, collects sessions from the "Sessions" table
 * whose end date lies between now and a checkpoint, looks up each session's IP address with an
 * HTTP geolocation service, and sends the results to the server as "sessionLocalisation" messages.
 * Update starts a run once taskAwait seconds have passed since the previous run ended.
 * getEverySession then pages through the results recursively into sessionToArchive. Finally it
 * starts processIP as a coroutine, which sends the data, ends the task and clears isRunning so the
 * countdown resumes. Lookups are cached per IP for the life of the component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.UI;
using PlayerIOClient;

public class TaskLocalisation : LocalTask
{
	/// <summary>
	/// Seconds to wait between the end of one run and the start of the next.
	/// </summary>
	public float taskAwait;
	/// <summary>
	/// timeStart is when the latest run began and timeSinceLastUpdate is how long it has run, so
	/// their sum plus taskAwait is the next start time.
	/// </summary>
	private float timeStart;
	private float timeSinceLastUpdate;
	private bool isRunning = false;
	/// <summary>
	/// Lower end-date bound for fetching; starts at today's UTC midnight and is moved to the run's
	/// first result end date when processIP begins.
	/// </summary>
	private DateTime dateLastSession;

	/// <summary>
	/// Maps an IP address to "countryCode;country;city;timezone;longitude;latitude"; only
	/// successful lookups are stored, so a failed address is requested again for each later session
	/// that carries it.
	/// </summary>
	private Dictionary<string, string> ipAdressRecall;

	private List<Session> sessionToArchive;

	private List<string> fileToSend;
	/// <summary>
	/// Upper bound of the current page; DateTime.MaxValue at the start of a run, lowered to the
	/// 1000th result's end date to fetch the next page.
	/// </summary>
	private DateTime currentDateMax;
	/// <summary>
	/// Holds the first result's end date until processIP copies it into dateLastSession;
	/// lastSessionMarked makes only the first result of the first page count.
	/// </summary>
	private DateTime nextDateLastSession;
	private	bool lastSessionMarked;
	
										
	/// <summary>
	/// Id of the first session seen in the previous run; checkSessionSent is true when this run's
	/// first session has the same id, so processIP removes it.
	/// </summary>
	private string lastSessionSent;
	private	bool checkSessionSent;


		// Use this for initialization
		void Start ()
		{
				base.Start ();
				// Backdating by 10000 s makes the first run start on the first connected frame
				// unless taskAwait exceeds that.
				timeStart = Time.time - 10000f;
				isRunning = false;
				
				ipAdressRecall = new Dictionary<string, string>();
				sessionToArchive = new List<Session>();
				
				fileToSend = new List<string>();

				this.dateLastSession = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
				this.nextDateLastSession = this.dateLastSession;
		}
	
		// Update is called once per frame
		void Update ()
		{
			// Nothing is scheduled or counted down while the client or connection is missing.
			if (AdministrationManager.instance.connected && AdministrationManager.instance.pioclient != null && AdministrationManager.instance.pioconnection != null) {
					// Example: taskAwait 60, last run started at t=100 and took 5 s, so the next
					// run starts once Time.time passes 165.
					if (Time.time > timeStart + taskAwait + timeSinceLastUpdate && !isRunning) {
							Debug.Log ("is running");
							if (LocalizationUIManager.instance != null) 
							{
								LocalizationUIManager.instance.nextExtract.text = "In progress...";
							}
							
							isRunning = true;

							taskBegun ();
							this.timeStart = Time.time;				
							// These resets must precede getEverySession, whose callback reads
							// currentDateMax, lastSessionMarked and sessionToArchive.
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
						if (LocalizationUIManager.instance != null) 
						{
							// Seconds until the next run, rounded to whole numbers; Abs keeps the
							// value positive if the deadline has passed.
							LocalizationUIManager.instance.nextExtract.text = Mathf.Abs (Time.time - (timeStart + taskAwait + timeSinceLastUpdate)).ToString ("0") + "s";
						}
					}
			}
		}

		#region localization
		public void getEverySession()
		{
				Debug.Log ("get between : " + currentDateMax.ToString() + " and " + dateLastSession.ToString());
				// Loads at most 1000 sessions from the "byEndDate" index between currentDateMax
				// and dateLastSession; the code treats the first result as the newest.
				AdministrationManager.instance.pioclient.BigDB.LoadRange ("Sessions", "byEndDate",null,this.currentDateMax, dateLastSession, 1000, delegate(DatabaseObject[] results) {
						// An empty page ends paging and processes whatever earlier pages
						// collected.
						if(results.Length==0)
						{
							StartCoroutine(processIP(this.sessionToArchive));
						}
						else
						{
							Debug.Log ("Found : " + results.Length + " sessions");
							
							// Clamp stops at 999 entries, so of a full page of 1000 only indices 0
							// to 998 are added; index 999 supplies the next page's bound.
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
							
							// A full page means more may remain, so this recurses with the bound
							// moved down; a short page ends the recursion.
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
						// On failure the partial list is dropped and the run ends without moving
						// the checkpoint.
						Debug.Log (error.Message);
						this.sessionToArchive.Clear();
						taskEnded();
						isRunning = false;
				});
		}
		
		public IEnumerator processIP(List<Session> sessionsList)
		{
			
				if (LocalizationUIManager.instance != null)
				{
					LocalizationUIManager.instance.extractStatus.text = string.Empty;
				}
				
				// The checkpoint advances before any lookup, so the next run starts from this
				// run's newest end date even if lookups fail.
				this.dateLastSession = nextDateLastSession;
				fileToSend.Clear();

				Debug.Log ("Process IP...");
			
				
				int counter = 0;
				
				if (this.checkSessionSent)
				{
						// Drops the session already handled by the previous run so it is not sent
						// twice.
						sessionsList.RemoveAll(c => c.sessionId == this.lastSessionSent);
						
						if(LocalizationUIManager.instance != null)
						{
							LocalizationUIManager.instance.extractStatus.text += "No new sessions, no data sent\n";
						}
				}
				
				yield return 0;
			
				foreach(Session ses in sessionsList)
				{
					// Sessions without an IP are skipped but still counted.
					if(!string.IsNullOrEmpty(ses.ipAdress))
					{
						if(ipAdressRecall.ContainsKey(ses.ipAdress))
						{
							fileToSend.Add(ses.sessionId + ";" + this.ipAdressRecall[ses.ipAdress]); 
						}
						else
						{
							string geoIpUrl = "http://geoip.nekudo.com/api/"+ses.ipAdress;
						
					    	WWW geoIpLookup = new WWW(geoIpUrl);
							// Yielding the WWW resumes the coroutine once the request completes.
							yield return geoIpLookup; // Wait until the download is done)
						
							if(geoIpLookup.error != null)
							{
								Debug.Log(geoIpLookup.error + " : " + ses.ipAdress);
							}
							else
							{
								IPInfos location = new IPInfos();
								location.setIPInfo(geoIpLookup.text, IPInfos.IPProvider.nekudo);
								
								this.ipAdressRecall.Add(ses.ipAdress, location.countryCode + ";" + location.country + ";" + location.city + ";" + location.timezone + ";" + location.longitude + ";" + location.latitude);
								fileToSend.Add(ses.sessionId + ";" + this.ipAdressRecall[ses.ipAdress]);
							}
						}
					}
					
					counter++;
					
					if((counter) % 1000 == 0)
					{
						Debug.Log ("treated : " + counter + " / " + sessionsList.Count);
					}
					
					// Yielding after each session spreads the work over frames, one session per
					// frame.
					yield return 0;
				}
					
				Debug.Log("File to send : " + fileToSend.Count);
			
				yield return 0;

				List<string> cuttedFileSending = new List<string>();
				
				for(int i=0;i<fileToSend.Count;i++)
				{
					cuttedFileSending.Add(fileToSend[i]);
					
					// Sends a batch when i is a nonzero multiple of 1000, so 2500 lines go out as
					// 1001, 1000 and, after the loop, 499.
					if(i%1000==0 && i!=0)
					{
						if(cuttedFileSending.Count>0)
						{
							string bigfile = string.Empty;
							foreach(string s in cuttedFileSending)
							{
								// Each line is followed by '|', giving a UTF-8 payload
								// "line|line|...|".
								bigfile += s + "|";
							}
							byte [] fileToUpload = System.Text.Encoding.UTF8.GetBytes (bigfile);
							
							Debug.Log ("sending datas .. (" + cuttedFileSending.Count +")");
							AdministrationManager.instance.pioconnection.Send ("sessionLocalisation", new object[] {fileToUpload});
						}
						cuttedFileSending.Clear();
						
						yield return 0;
					}
					
				}
				
				
				if(cuttedFileSending.Count > 0)
				{
					string bigfile = string.Empty;
					foreach(string s in cuttedFileSending)
					{
						bigfile += s + "|";
					}
					byte [] fileToUpload = System.Text.Encoding.UTF8.GetBytes (bigfile);
							
					Debug.Log ("sending datas .. (" + cuttedFileSending.Count +")");
					AdministrationManager.instance.pioconnection.Send ("sessionLocalisation", new object[] {fileToUpload});
				}
				
				yield return 0;
				
				taskEnded();
			
				Debug.Log ("End");
				
				fileToSend.Clear();
				sessionToArchive.Clear();
				
				// Clearing isRunning lets Update count down from timeStart plus this run's
				// duration.
				isRunning = false;
				
				if(LocalizationUIManager.instance != null)
				{
					LocalizationUIManager.instance.extractStatus.text += "Last loc done in " + this.timeSinceLastUpdate.ToString("0.0")+ "s";
				}
				
		}
		#endregion
}
