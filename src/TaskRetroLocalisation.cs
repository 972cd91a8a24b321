/*
 * Walks the "Sessions" table forward through the "byDate" index, one page of up to 1000 sessions
 * per run, starting at today's UTC midnight. Each run geolocates the page's IP addresses and sends
 * them as "sessionLocalisation" messages. It then moves currentDateMax to the date of the page's
 * 1000th session. Runs repeat taskAwait seconds after the previous one ends until a short or empty
 * page sets finished, after which no run starts and Update shows "Finished".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.UI;
using PlayerIOClient;

public class TaskRetroLocalisation : LocalTask
{
	public float taskAwait;
	private float timeStart;
	private float timeSinceLastUpdate;
	private bool isRunning = false;
	private DateTime dateLastSession;

	/// <summary>
	/// Maps an IP to its "countryCode;country;city;timezone;longitude;latitude" line; kept across
	/// runs, so an address is looked up once unless the lookup fails.
	/// </summary>
	private Dictionary<string, string> ipAdressRecall;

	private List<Session> sessionToArchive;

	private List<string> fileToSend;
	/// <summary>
	/// Start date of the next page; Start overwrites any inspector value with today's UTC midnight.
	/// </summary>
	public DateTime currentDateMax;	

	/// <summary>
	/// Set by a short or empty page; once true, no further run starts for the life of the
	/// component.
	/// </summary>
	private bool finished;			
		// Use this for initialization
		void Start ()
		{
				base.Start ();
				// Backdating by 10000 s lets the first run start on the first connected frame
				// unless taskAwait exceeds that.
				timeStart = Time.time - 10000f;
				isRunning = false;
				
				ipAdressRecall = new Dictionary<string, string>();
				sessionToArchive = new List<Session>();
				
				fileToSend = new List<string>();

				this.dateLastSession = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
				this.currentDateMax = this.dateLastSession;
		}
	
		// Update is called once per frame
		void Update ()
		{
			
			if (AdministrationManager.instance.connected  && AdministrationManager.instance.pioclient != null && AdministrationManager.instance.pioconnection != null) {
					// Example: taskAwait 30, last run started at t=50 and took 4 s, so the next
					// run may start once Time.time passes 84.
					if (Time.time > timeStart + taskAwait + timeSinceLastUpdate && !isRunning && !this.finished) {
							Debug.Log ("is running");
						
							if (LocalizationUIManager.instance != null) 
							{
								LocalizationUIManager.instance.nextArchiveExtract.text = "In progress...";
							}
						
							isRunning = true;

							taskBegun ();
							this.timeStart = Time.time;				
							
							this.sessionToArchive.Clear();
							
							this.timeSinceLastUpdate = 0;
							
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
							// Countdown to the next run in whole seconds.
							LocalizationUIManager.instance.nextArchiveExtract.text = Mathf.Abs (Time.time - (timeStart + taskAwait + timeSinceLastUpdate)).ToString ("0") + "s";
						}
					}
					
					// Overwrites the countdown once paging is over.
					if(this.finished)
					{
						if (LocalizationUIManager.instance != null) 
						{
							LocalizationUIManager.instance.nextArchiveExtract.text = "Finished";
						}
					}
			}
		}
		
		#region localization
		public void getEverySession()
		{
				// Loads at most 1000 sessions from currentDateMax onward with no upper bound;
				// there is no recursion here, so the next page waits for the next run.
				AdministrationManager.instance.pioclient.BigDB.LoadRange ("Sessions", "byDate",null,this.currentDateMax, null, 1000, delegate(DatabaseObject[] results) {
						if(results.Length==0)
						{
							// An empty page still runs processIP so the task ends and isRunning is
							// cleared.
							this.finished = true;
							StartCoroutine(processIP(this.sessionToArchive));
						}
						else
						{
							Debug.Log ("Found : " + results.Length + " sessions");
							
							// Clamp stops at 999 entries, so a full page adds indices 0 to 998.
							for(int i=0;i<Mathf.Clamp(results.Length,1,999);i++)								
							{
								Session s = new Session(results[i]);
								
								sessionToArchive.Add(s);
						    }
							
							if(results.Length<1000)
							{
								StartCoroutine(processIP(this.sessionToArchive));
								this.finished = true;
							}
							else
							{
								Session s = new Session(results[999]);	
								// The next run starts from the 1000th session's date, so that
								// session is fetched again as part of the next page.
								currentDateMax = s.date;
								StartCoroutine(processIP(this.sessionToArchive));
							}
						}
						
				}, delegate(PlayerIOError error) {
						Debug.Log (error.Message);
						// currentDateMax is unchanged on failure, so the next run requests the
						// same page.
						this.sessionToArchive.Clear();
						taskEnded();
						isRunning = false;
				});
		}
		
		public IEnumerator processIP(List<Session> sessionsList)
		{
				fileToSend.Clear();

				Debug.Log ("Process IP...");

			
				// Addresses whose lookup failed in this call; they are skipped for the rest of
				// this call only, since the list is local.
				List<string> ipErrors = new List<string>();
				
				int counter = 0;
				
				yield return 0;
			
				foreach(Session ses in sessionsList)
				{
					// Sessions with an empty IP or an IP that already failed produce no line but
					// are still counted.
					if(!string.IsNullOrEmpty(ses.ipAdress) && !ipErrors.Contains(ses.ipAdress))
					{
						if(ipAdressRecall.ContainsKey(ses.ipAdress))
						{
							fileToSend.Add(ses.sessionId + ";" + this.ipAdressRecall[ses.ipAdress]); 
						}
						else
						{
							string geoIpUrl = "http://geoip.nekudo.com/api/"+ses.ipAdress;
						
					    	WWW geoIpLookup = new WWW(geoIpUrl);
							// Yielding the WWW resumes the coroutine when the request completes.
							yield return geoIpLookup; // Wait until the download is done)
							
							if(geoIpLookup.error != null)
							{
								Debug.Log(geoIpLookup.error + " : " + ses.ipAdress);
								ipErrors.Add(ses.ipAdress);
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
					
					// One session per frame spreads the work over frames.
					yield return 0;
				}
				
				Debug.Log("File to send : " + fileToSend.Count);
			
				yield return 0;

				List<string> cuttedFileSending = new List<string>();
				
				for(int i=0;i<fileToSend.Count;i++)
				{
					cuttedFileSending.Add(fileToSend[i]);
					
					// Batches are flushed at nonzero multiples of 1000, so 1500 lines are sent as
					// 1001 and then 499 after the loop.
					if(i%1000==0 && i!=0)
					{
						if(cuttedFileSending.Count>0)
						{
							string bigfile = string.Empty;
							foreach(string s in cuttedFileSending)
							{
								// Each line ends with '|' in the UTF-8 payload.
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
				
				// Clearing isRunning lets the countdown resume unless finished was set.
				isRunning = false;
				
				if(LocalizationUIManager.instance != null)
				{
					LocalizationUIManager.instance.extractArchiveStatus.text = "Last loc done in " + this.timeSinceLastUpdate.ToString("0.0")+ "s\n";
				}
				

				if(LocalizationUIManager.instance != null)
				{
					// Shows where the next run will start paging.
					LocalizationUIManager.instance.extractArchiveStatus.text += "Date progression : " + this.currentDateMax.ToString();
				}
		}


		#endregion
}
