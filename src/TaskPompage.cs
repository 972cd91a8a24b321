/*
 * Runs periodic database extraction through a BDDPompageManager2. While connected and active,
 * Update waits until the refresh interval from the extraction UI, plus the previous extraction's
 * duration, has passed since dateLastRefresh. It then gives the manager the time window since the
 * last refresh, sets the readiness flags from the per-kind booleans, and starts the manager's
 * coroutine. Afterwards it polls pompageManager.finished each frame, timing the extraction, and on
 * completion updates the UI, resets the start date and ends the task.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class TaskPompage : LocalTask 
{
	public float dayRefresh = 1f;
	public float hourRefresh = 1f;
	public float minuteRefresh = 1f;
	public int starthour;
	public int startminute = 0;
	public int startYear = 2014;
	public int startMonth = 10;
	public int startDay = 5;

				
	public bool boatsPompe = false;
	public bool combatsPompe = false;
	public bool campainResultsPompe = false;
	public bool islandsPompe = false;
	public bool sessionsPompe = false;
	public bool randomCampainLevelsPompe = false;
	public bool uploadUserAndSession = false;

	public bool activeTask = true;
	
	private double totalMinuteRefreshing;

	private bool isPomping = false;
	private float timeTakenByPompage = 0;
	public BDDPompageManager2 pompageManager;

	private DateTime dateLastRefresh;
	
	private float timeStart;
		
		// Use this for initialization
		void Start ()
		{
			base.Start ();
			timeStart = Time.time;
			// The interval is read once here, so later changes in the UI are not picked up.
			totalMinuteRefreshing = ExtractionUIManager.instance.GetUpdateTime().TotalMinutes;
			timeTakenByPompage = 0;
				// The first extraction window starts at the date chosen in the extraction UI.
				this.dateLastRefresh = ExtractionUIManager.instance.startDate.date;
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (AdministrationManager.instance.connected && AdministrationManager.instance.pioclient != null && AdministrationManager.instance.pioconnection != null && this.gameObject.activeSelf) {
						
						if (ExtractionUIManager.instance != null) 
						{
							ExtractionUIManager.instance.changeConnectionStatus(true);
						}
						
						if (!this.isPomping) {
		
								// Example: a 60-minute interval and a 120 s previous extraction
								// give a wait of 62 minutes since dateLastRefresh.
								if ((DateTime.UtcNow - dateLastRefresh).TotalMinutes >= totalMinuteRefreshing + timeTakenByPompage / 60f) {
										
										if (ExtractionUIManager.instance != null) 
										{
											ExtractionUIManager.instance.nextExtract.text = "-";
											ExtractionUIManager.instance.extractStatus.text = "The extraction is in progress...";
										}
										
										isPomping = true;
										
										// Reset so it measures only this extraction.
										timeTakenByPompage = 0;
										// The window runs from the previous refresh to now;
										// dateLastRefresh then moves to now, so the next window
										// starts where this one ends.
										this.pompageManager.minimumDate = this.dateLastRefresh;
										this.pompageManager.maximumDate = DateTime.UtcNow;
										
										this.dateLastRefresh = DateTime.UtcNow;
										
										taskBegun ();
				
										
										// A kind whose flag is off is preset as ready, while an
										// enabled kind starts not ready.
										this.pompageManager.sessionsReady = !this.sessionsPompe;
										this.pompageManager.boatsReady = !this.boatsPompe;
										this.pompageManager.islandsReady = !this.islandsPompe;
										this.pompageManager.campainResultsReady = !this.campainResultsPompe;
										this.pompageManager.combatsReady = !this.combatsPompe;
										this.pompageManager.randomCampainLevelsReady = !this.randomCampainLevelsPompe;
										this.pompageManager.upload = this.uploadUserAndSession;
										this.pompageManager.clearList();
					
										StartCoroutine (this.pompageManager.startPompage (AdministrationManager.instance.pioclient));
										AdministrationManager.instance.pioconnection.Send ("checkExtraction", new object[0]);
								}			
						}
						if(isPomping)
						{
							if(!pompageManager.finished )
							{
								// Only time spent before the manager reports finished is counted;
								// it lengthens the next wait.
								timeTakenByPompage += Time.deltaTime;
							}
							else
							{
								ExtractionUIManager.instance.extractStatus.text  = "Last extraction finished in " + this.timeTakenByPompage.ToString("0.0")+ "s at " + DateTime.Now.ToLongTimeString() + " (Local time)";
								isPomping = false;
								ExtractionUIManager.instance.stopExtraction();
								
								// The UI start date follows the new refresh time.
								ExtractionUIManager.instance.startDate.Init(dateLastRefresh);
								
								taskEnded();
							}
						}
				}
				else
				{
					if(ExtractionUIManager.instance != null) 
					{
						ExtractionUIManager.instance.changeConnectionStatus(false);
					}
				}
		}
}
