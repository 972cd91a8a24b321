/*
 * Drives a cohort-filter panel that turns form fields into the shared cohort definition on
 * AnalyticsEngine.instance, runs the query, and lists saved cohorts that can be loaded back into
 * the form. setRootCohortValues reads every widget into the definition and records which tables
 * the enabled filters need. refreshCohortValues uses those flags to reset the engine, load and
 * sort the needed tables first, and then load the remaining tables for the users found.
 * getRootCohortValues does the reverse, writing a definition back into the widgets, and loadCohort
 * and init use it to fill the form. A timed notification reports each query result, and the panel
 * and notification each close through a 0.33-second animation coroutine guarded by a flag.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class AnalyticsBoardCohort : MonoBehaviour {

	// REFERENCES
	public AnalyticsCohortInfos cohortInfos;
	/// <summary>
	/// Row container and the template row object; reloadSavedCohort clones the template once per
	/// saved definition into this container.
	/// </summary>
	public RectTransform tableCohortSaved;
	public GameObject cohortSavedObject;

	/// <summary>
	/// Fixed row for the most recent query, reused on each reload rather than destroyed; its empty
	/// fileName is what makes loadCohort reset the name field.
	/// </summary>
	public AnalyticsSavedCohort lastCohort;
	/// <summary>
	/// Rows cloned by the last reload; each one is destroyed at the start of the next reload so
	/// rows never pile up.
	/// </summary>
	public List<AnalyticsSavedCohort> allSavedCohort;

	/// <summary>
	/// Name used when saving; init and loadCohort set it to "MyCohort" when there is no user-chosen
	/// name to show.
	/// </summary>
	public InputField defaultNameField;

	public Text lastCohortField;
	public Text currentCohortCount;

	public GameObject panelCohort;

	/// <summary>
	/// The notification panel holds a success child and a failure child, and playNotification makes
	/// exactly one of them active.
	/// </summary>
	public GameObject cohortNotificationPanel;
	public GameObject cohortNotificationSuccess;
	public Text userCount;
	public GameObject cohortNotificationFailure;

	// VALUES
	private bool noChanges = true;

	/// <summary>
	/// Filled by setRootCohortValues and read by refreshCohortValues to decide which tables load
	/// and get sorted before the rest; noChanges above stays true until a query finds users and is
	/// passed to the board manager when the panel closes.
	/// </summary>
	private bool usersNeeded;
	private bool islandsNeeded;
	private bool sessionsNeeded;

	/// <summary>
	/// True until the first close, so Start alone fills the form the first time, ChildrenEnable
	/// refills it on later openings, and a successful first query closes the panel by itself.
	/// </summary>
	private bool firstOpening = true;
	/// <summary>
	/// Set for the duration of the close animation so repeated close calls start no second
	/// coroutine.
	/// </summary>
	private bool closing = false;
	/// <summary>
	/// Set while the notification close animation runs; playNotification clears it so a close
	/// already waiting does not hide a newer message.
	/// </summary>
	private bool isClosingNotif = false;

	void Start(){
		init();
	}

	public void ChildrenEnable(){
		if(!firstOpening){
			init();
		}
	}

	/// <summary>
	/// Shows the engine's current definition in the form and rebuilds the saved-cohort list.
	/// </summary>
	void init(){
		defaultNameField.text = "MyCohort";
		getRootCohortValues();
		reloadSavedCohort();
	}

	/// <summary>
	/// Asks the engine to reload its saved definitions and the last query, then rebuilds the list
	/// rows from engine.savedCohort; the lastCohort row is refreshed in place, not recreated.
	/// </summary>
	public void reloadSavedCohort(){
		AnalyticsEngine.instance.loadAllCohortDef();
		AnalyticsEngine.instance.loadLastCohort();

		// The null check skips entries whose GameObject is already destroyed, since Unity treats
		// destroyed objects as equal to null.
		foreach(AnalyticsSavedCohort s in allSavedCohort){
			if(s != null){
				Destroy(s.gameObject);
			}
		}
		allSavedCohort.Clear();

		if(AnalyticsEngine.instance.lastCohort != null){
			DateTime dt = AnalyticsEngine.instance.lastCohort.dateRecord;
			// Formats as day/month/year with the time on a second line, e.g. 5 March 2015 at 9:07
			// becomes "05/03/2015" then "09:07".
			lastCohort.date.text =  dt.Day.ToString("00") +  "/" + dt.Month.ToString("00") + "/" + dt.Year.ToString("0000") 
				+ "\n" + dt.Hour.ToString("00") + ":" + dt.Minute.ToString("00");
			lastCohort.def = AnalyticsEngine.instance.lastCohort;
		}else{
			// With no last query on record, the row gets a fresh definition so loading it still
			// has a non-null def to apply.
			lastCohort.def = new CohortDefinition();
			lastCohort.date.text = "---";
		}
		lastCohort.fileName = string.Empty;
		lastCohort.master = this;

		// Sorts oldest first and writes the result back into the engine's list, so the engine
		// holds the same order the rows are shown in.
		AnalyticsEngine.instance.savedCohort = AnalyticsEngine.instance.savedCohort.OrderBy(c => c.dateRecord).ToList();

		foreach(CohortDefinition cd in AnalyticsEngine.instance.savedCohort){
			GameObject newSavedCohort = Instantiate(cohortSavedObject, cohortSavedObject.transform.position, cohortSavedObject.transform.rotation) as GameObject;
			// SetParent keeps world placement by default, so the scale and local position are
			// reset right after to place the clone at normal size in the container;
			// SetAsLastSibling appends it, keeping the sorted order.
			newSavedCohort.transform.SetParent(tableCohortSaved);
			newSavedCohort.transform.localScale = Vector3.one;
			newSavedCohort.transform.localPosition = Vector3.zero;
			newSavedCohort.transform.SetAsLastSibling();
			newSavedCohort.SetActive(true);

			AnalyticsSavedCohort sv = newSavedCohort.GetComponent<AnalyticsSavedCohort>();
			sv.def = cd;
			// The file name is taken from the definition's cohortName; loadCohort later copies it
			// into the name field.
			sv.fileName = cd.cohortName;
			DateTime dt = cd.dateRecord;
			sv.date.text =  dt.Day.ToString("00") +  "/" + dt.Month.ToString("00") + "/" + dt.Year.ToString("0000") 
				+ "\n" + dt.Hour.ToString("00") + ":" + dt.Minute.ToString("00");
			sv.master = this;

			allSavedCohort.Add(sv);
		}
	}

	/// <summary>
	/// Starts the query as a coroutine so the loading display and table loads can span frames.
	/// </summary>
	public void valid(){
		StartCoroutine(refreshCohortValues());
	}

	public void close(){
		// Cleared on every call, even one that returns early below, so the next opening refills
		// the form through ChildrenEnable.
		firstOpening = false;

		if(closing){
			return;
		}
		closing = true;

		StartCoroutine(closeRoutine());
	}

	/// <summary>
	/// Plays the close animation, waits its 0.33 seconds, then hides the panel and tells the board
	/// manager whether a query changed the data.
	/// </summary>
	private IEnumerator closeRoutine(){
		panelCohort.GetComponent<Animation>().Play("CloseCohort");
		yield return new WaitForSeconds(0.33f);
		panelCohort.SetActive(false);
		AnalyticsBoardManager.instance.cohortClosed(noChanges);
		closing = false;
	}

	/// <summary>
	/// Shows a success or failure message, restarting the panel animation if it is already visible,
	/// and schedules an automatic close after 8 seconds; count defaults to 0 and is only meaningful
	/// for success.
	/// </summary>
	public void playNotification(bool error, int count=0){
		if(cohortNotificationPanel.activeInHierarchy){
			cohortNotificationPanel.GetComponent<Animation>().Stop();
			cohortNotificationPanel.GetComponent<Animation>().Play();
		}else{
			cohortNotificationPanel.SetActive(true);
		}
		// On success the Save button is shown again and the Saved marker hidden, undoing what
		// saveFromNotif set for an earlier message.
		if(!error){
			cohortNotificationSuccess.transform.Find("Save").gameObject.SetActive(true);
			cohortNotificationSuccess.transform.Find("Saved").gameObject.SetActive(false);
		}

		isClosingNotif = false;
		userCount.text = count+" users found";
		cohortNotificationPanel.SetActive(true);
		cohortNotificationSuccess.SetActive(!error);
		cohortNotificationFailure.SetActive(error);

		// Cancelling first means a new message restarts the 8-second timer instead of adding a
		// second close that would hide the new message early.
		CancelInvoke("closeNotification");
		Invoke("closeNotification", 8.0f);
	}

	/// <summary>
	/// Returns at once if a close is already animating or the panel is hidden, so the timer firing
	/// after a manual close does nothing.
	/// </summary>
	public void closeNotification(){
		if(isClosingNotif || !cohortNotificationPanel.activeInHierarchy){
			return;
		}
		isClosingNotif = true;

		StartCoroutine(closeNotificationRoutine());
	}

	private IEnumerator closeNotificationRoutine(){
		cohortNotificationPanel.GetComponent<Animation>().Play("CloseNotification");
		yield return new WaitForSeconds(0.33f);
		// A playNotification call during the 0.33-second wait clears the flag, and then the new
		// message's children are left visible.
		if(isClosingNotif){
			cohortNotificationPanel.SetActive(true);
			cohortNotificationSuccess.SetActive(false);
			cohortNotificationFailure.SetActive(false);
		}
	}

	/// <summary>
	/// Saves engine.cohortDefinition as it stands; the form is not read here, so the saved filters
	/// are those of the last query, under the current name field text.
	/// </summary>
	public void saveFromNotif(GameObject notif){
		AnalyticsEngine.instance.saveCohortDef(defaultNameField.text, false);
		// Swaps the Save button for the Saved marker on the given notification until the next
		// successful notification.
		notif.transform.Find("Save").gameObject.SetActive(false);
		notif.transform.Find("Saved").gameObject.SetActive(true);

		// The list is rebuilt only while the cohort panel is visible; otherwise init rebuilds it
		// when the panel next opens.
		if(panelCohort.activeInHierarchy){
			reloadSavedCohort();
		}
	}

	/// <summary>
	/// Reads the form into the definition before saving, so unsaved edits are included; the second
	/// argument is true only when the typed name equals the current definition's cohortName.
	/// </summary>
	public void saveCurrentCohort(){
		setRootCohortValues();
		AnalyticsEngine.instance.saveCohortDef(defaultNameField.text, AnalyticsEngine.instance.cohortDefinition.cohortName.Equals(defaultNameField.text));
		reloadSavedCohort();
	}

	/// <summary>
	/// Applies a saved row's definition to the form; a null def is ignored and leaves both form and
	/// name field as they are.
	/// </summary>
	public void loadCohort(AnalyticsSavedCohort asc){
		if(asc.def != null){
			StartCoroutine(loadCohortValues(asc.def));
			// The last-query row has an empty fileName, and an automatic save uses the name
			// "SYSTEMLastCohort", so both show "MyCohort" instead of a system name.
			if(!string.IsNullOrEmpty(asc.fileName) && !asc.fileName.Equals("SYSTEMLastCohort")){
				defaultNameField.text = asc.fileName;
			}else{
				defaultNameField.text = "MyCohort";
			}
		}
	}

	/// <summary>
	/// Runs the whole query: validate the form, reset engine data, load and sort the tables the
	/// filters need, load the rest, then report and save the result.
	/// </summary>
	public IEnumerator refreshCohortValues(){

		AnalyticsBoardManager.instance.panelLoading.showLoading();
		// Lets two frames pass after showing the loading display, so it is drawn before the
		// blocking work below.
		yield return 0;
		yield return 0;

		// The form is read before the data from the previous query is dropped and the needed
		// tables are loaded.
		bool formValid = true;
		try{
			// Any parse or date error thrown while reading the form lands here, e.g. a day of 31
			// in month 2 makes the DateTime constructor throw, and the query stops with a failure
			// notice.
			setRootCohortValues();
		}catch(Exception){
			formValid = false;
		}
		if(!formValid){
			playNotification(true);
			AnalyticsBoardManager.instance.panelLoading.hideLoading();
			yield break;
		}
		AnalyticsEngine.instance.resetDatas();

		if(usersNeeded){
			// Users load first because the island and session sorts and the later loop all follow
			// it; each load is awaited before its sort runs.
			yield return StartCoroutine(AnalyticsEngine.instance.LoadTableByName("Users"));
			AnalyticsBoardManager.instance.panelLoading.showLoading();
			AnalyticsEngine.instance.sortUsersByCohortDefinition();
		}

		if(islandsNeeded){
			yield return StartCoroutine(AnalyticsEngine.instance.LoadTableByName("Islands"));
			AnalyticsBoardManager.instance.panelLoading.showLoading();
			AnalyticsEngine.instance.sortIslandByCohortDefinition();
		}

		if(sessionsNeeded){
			yield return StartCoroutine(AnalyticsEngine.instance.LoadTableByName("Sessions"));
			AnalyticsBoardManager.instance.panelLoading.showLoading();
			AnalyticsEngine.instance.sortSessionByCohortDefinition();
		}

		// The boards read every table: those no filter needed are loaded for the users found.
		foreach(string table in new string[]{"Islands", "Sessions", "Boats", "Combats", "CampainResults", "RandomCampainLevels"}){
			// Islands or Sessions already loaded for a filter are skipped, and nothing loads when
			// no user was found; e.g. a gold-mine filter loads Islands above, so this loop loads
			// Sessions, Boats, Combats, CampainResults and RandomCampainLevels.
			if(AnalyticsEngine.instance.users.Count > 0 && !(table == "Islands" && islandsNeeded) && !(table == "Sessions" && sessionsNeeded)){
				yield return StartCoroutine(AnalyticsEngine.instance.LoadTableByName(table));
			}
		}

		yield return 0;
		yield return 0;
		yield return 0;

		// No users found gives the failure notice and leaves noChanges as it was.
		if(AnalyticsEngine.instance.users.Count <= 0){
			playNotification(true);
		}else{
			playNotification(false, AnalyticsEngine.instance.users.Count);
			currentCohortCount.text = AnalyticsEngine.instance.users.Count +" users in current cohort";

			// On success the data outside the cohort is dropped and the definition is saved under
			// "SYSTEMLastCohort", the name reloadSavedCohort presents through lastCohort.
			AnalyticsEngine.instance.suppressNotCohortedDatas();
			AnalyticsEngine.instance.saveCohortDef("SYSTEMLastCohort", true);
			noChanges = false;

			yield return 0;
			// On the first opening a successful query closes the panel by itself; later queries
			// leave it open.
			if(firstOpening){
				close();
			}
		}

		AnalyticsBoardManager.instance.panelLoading.hideLoading();
	}

	/// <summary>
	/// Waits two frames, then makes the given definition the engine's current one and writes it
	/// into the form; the object is shared, not copied, so later form reads change the saved row's
	/// definition too.
	/// </summary>
	public IEnumerator loadCohortValues(CohortDefinition theCohort){
		yield return 0;
		yield return 0;

		AnalyticsEngine.instance.cohortDefinition = theCohort;
		getRootCohortValues();
	}

	/// <summary>
	/// Copies every widget into engine.cohortDefinition and sets the three table flags from the
	/// enabled filters; it throws on any unparsable field, so callers must handle a partial update.
	/// </summary>
	public void setRootCohortValues(){
		// The flags are cleared first so a filter switched off since the last run no longer forces
		// its table to load.
		usersNeeded = false;
		islandsNeeded = false;
		sessionsNeeded = false;

		string temp = string.Empty;
		string tempMax = string.Empty;

		temp = cohortInfos.BattlesMin.text;
		tempMax = cohortInfos.BattlesMax.text;
		AnalyticsEngine.instance.cohortDefinition.battle = cohortInfos.useBattles.isOn;
		if(cohortInfos.useBattles.isOn){
			usersNeeded = true;
		}
		// Empty bounds mean unbounded: -1 for the minimum and 100000 for the maximum, which
		// setText turns back into empty fields. Non-numeric text makes int.Parse throw.
		AnalyticsEngine.instance.cohortDefinition.startBattle = string.IsNullOrEmpty(temp) ? -1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endBattle   = string.IsNullOrEmpty(tempMax) ? 100000 : int.Parse(tempMax);

		AnalyticsEngine.instance.cohortDefinition.creation = cohortInfos.useCreationDate.isOn;
		if(cohortInfos.useCreationDate.isOn){
			usersNeeded = true;
		}
		// The creation and last-connect dates are parsed even when their filter is off, so an
		// invalid or empty date field fails the whole form.
		AnalyticsEngine.instance.cohortDefinition.startCreation = new DateTime(int.Parse(cohortInfos.PlayerCreatedMinDateYear.text), int.Parse(cohortInfos.PlayerCreatedMinDateMonth.text), int.Parse(cohortInfos.PlayerCreatedMinDateDay.text), 0, 0, 0);
		// Start dates earlier than this fixed date are raised to it; the same floor is applied to
		// last-connect and first-purchase starts.
		if(DateTime.Compare(AnalyticsEngine.instance.cohortDefinition.startCreation, new DateTime(2014, 04, 09, 00, 00, 00)) < 0){
			AnalyticsEngine.instance.cohortDefinition.startCreation = new DateTime(2014, 04, 09, 00, 00, 00);
		}
		// End dates are set to 23:59:59 so the chosen last day is fully included.
		AnalyticsEngine.instance.cohortDefinition.endCreation   = new DateTime(int.Parse(cohortInfos.PlayerCreatedMaxDateYear.text), int.Parse(cohortInfos.PlayerCreatedMaxDateMonth.text), int.Parse(cohortInfos.PlayerCreatedMaxDateDay.text), 23, 59, 59);

		AnalyticsEngine.instance.cohortDefinition.lastConnect = cohortInfos.useLastConnect.isOn;
		if(cohortInfos.useLastConnect.isOn){
			usersNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startLastConnect = new DateTime(int.Parse(cohortInfos.PlayerLastConnectMinDateYear.text), int.Parse(cohortInfos.PlayerLastConnectMinDateMonth.text), int.Parse(cohortInfos.PlayerLastConnectMinDateDay.text), 0, 0, 0);
		if(DateTime.Compare(AnalyticsEngine.instance.cohortDefinition.startLastConnect, new DateTime(2014, 04, 09, 00, 00, 00)) < 0){
			AnalyticsEngine.instance.cohortDefinition.startLastConnect = new DateTime(2014, 04, 09, 00, 00, 00);
		}
		AnalyticsEngine.instance.cohortDefinition.endLastConnect   = new DateTime(int.Parse(cohortInfos.PlayerLastConnectMaxDateYear.text), int.Parse(cohortInfos.PlayerLastConnectMaxDateMonth.text), int.Parse(cohortInfos.PlayerLastConnectMaxDateDay.text), 23, 59, 59);

		AnalyticsEngine.instance.cohortDefinition.firstPurchase = cohortInfos.useFirstPayment.isOn;
		if(cohortInfos.useFirstPayment.isOn){
			usersNeeded = true;
			sessionsNeeded = true;
		}
		// First-payment dates are parsed only when all three parts are filled; a partly empty date
		// keeps the definition's previous value.
		bool firstPaymentMinEmpty = string.IsNullOrEmpty(cohortInfos.FirstPaymentMinDateDay.text) || string.IsNullOrEmpty(cohortInfos.FirstPaymentMinDateMonth.text) || string.IsNullOrEmpty(cohortInfos.FirstPaymentMinDateYear.text);
		bool firstPaymentMaxEmpty = string.IsNullOrEmpty(cohortInfos.FirstPaymentMaxDateDay.text) || string.IsNullOrEmpty(cohortInfos.FirstPaymentMaxDateMonth.text) || string.IsNullOrEmpty(cohortInfos.FirstPaymentMaxDateYear.text);
		if(!firstPaymentMinEmpty){
			AnalyticsEngine.instance.cohortDefinition.startFirstPurchase = new DateTime(int.Parse(cohortInfos.FirstPaymentMinDateYear.text), int.Parse(cohortInfos.FirstPaymentMinDateMonth.text), int.Parse(cohortInfos.FirstPaymentMinDateDay.text), 0, 0, 0);
		}
		// The floor is applied even when the minimum fields were empty, so a stale early date
		// stored in the definition is raised too.
		if(DateTime.Compare(AnalyticsEngine.instance.cohortDefinition.startFirstPurchase, new DateTime(2014, 04, 09, 00, 00, 00)) < 0){
			AnalyticsEngine.instance.cohortDefinition.startFirstPurchase = new DateTime(2014, 04, 09, 00, 00, 00);
		}
		if(!firstPaymentMaxEmpty){
			AnalyticsEngine.instance.cohortDefinition.endFirstPurchase   = new DateTime(int.Parse(cohortInfos.FirstPaymentMaxDateYear.text), int.Parse(cohortInfos.FirstPaymentMaxDateMonth.text), int.Parse(cohortInfos.FirstPaymentMaxDateDay.text), 23, 59, 59);
		}

		AnalyticsEngine.instance.cohortDefinition.devices = cohortInfos.useDevice.isOn;
		if(cohortInfos.useDevice.isOn){
			usersNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.androidDevice = cohortInfos.Android.isOn;
		AnalyticsEngine.instance.cohortDefinition.iOSDevice = cohortInfos.Ios.isOn;

		AnalyticsEngine.instance.cohortDefinition.country = cohortInfos.useCountry.isOn;
		if(cohortInfos.useCountry.isOn){
			usersNeeded = true;
			sessionsNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.allCountry = new List<string>();
		// The list is rebuilt each time, e.g. "FR, US" becomes FR and US after trimming; any
		// exception is swallowed, leaving whatever was added.
		try{
			AnalyticsEngine.instance.cohortDefinition.allCountry.AddRange(cohortInfos.country.text.Split(',').Select(s => s.Trim()));
		}catch(Exception){

		}

		AnalyticsEngine.instance.cohortDefinition.deviceName = cohortInfos.useDeviceName.isOn;
		if(cohortInfos.useDeviceName.isOn){
			usersNeeded = true;
			sessionsNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.allDeviceName = new List<string>();
		try{
			AnalyticsEngine.instance.cohortDefinition.allDeviceName.AddRange(cohortInfos.deviceName.text.Split(',').Select(s => s.Trim()));
		}catch(Exception){

		}

		temp = cohortInfos.FirstLoggingFbMin.text;
		tempMax = cohortInfos.FirstLoggingFbMax.text;
		AnalyticsEngine.instance.cohortDefinition.facebook = cohortInfos.useFirstLoggingFb.isOn;
		if(cohortInfos.useFirstLoggingFb.isOn){
			usersNeeded = true;
			sessionsNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startFacebookLog = string.IsNullOrEmpty(temp) ? -1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endFacebookLog   = string.IsNullOrEmpty(tempMax) ? 100000 : int.Parse(tempMax);

		temp = cohortInfos.GoldMineLevelMin.text;
		tempMax = cohortInfos.GoldMineLevelMax.text;
		AnalyticsEngine.instance.cohortDefinition.goldMine = cohortInfos.useGoldMineLevel.isOn;
		if(cohortInfos.useGoldMineLevel.isOn){
			usersNeeded = true;
			islandsNeeded = true;
		}
		// Building-level filters default to 1..10 instead of -1..100000 when their fields are
		// empty.
		AnalyticsEngine.instance.cohortDefinition.startgoldminelevel = string.IsNullOrEmpty(temp) ? 1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endgoldminelevel   = string.IsNullOrEmpty(tempMax) ? 10 : int.Parse(tempMax);

		temp = cohortInfos.ManaWellLevelMin.text;
		tempMax = cohortInfos.ManaWellLevelMax.text;
		AnalyticsEngine.instance.cohortDefinition.manaWell = cohortInfos.useManaWellLevel.isOn;
		if(cohortInfos.useManaWellLevel.isOn){
			usersNeeded = true;
			islandsNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startmanawelllevel = string.IsNullOrEmpty(temp) ? 1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endmanawelllevel   = string.IsNullOrEmpty(tempMax) ? 10 : int.Parse(tempMax);

		temp = cohortInfos.FirstLooseMin.text;
		tempMax = cohortInfos.FirstLooseMax.text;
		AnalyticsEngine.instance.cohortDefinition.loseBoat = cohortInfos.useFirstLoose.isOn;
		if(cohortInfos.useFirstLoose.isOn){
			usersNeeded = true;
			sessionsNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startLosingBoat = string.IsNullOrEmpty(temp) ? -1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endLosingBoat   = string.IsNullOrEmpty(tempMax) ? 100000 : int.Parse(tempMax);

		temp = cohortInfos.ShipsMin.text;
		tempMax = cohortInfos.ShipsMax.text;
		AnalyticsEngine.instance.cohortDefinition.ships = cohortInfos.useShips.isOn;
		if(cohortInfos.useShips.isOn){
			usersNeeded = true;
			sessionsNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startShips = string.IsNullOrEmpty(temp) ? -1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endShips = string.IsNullOrEmpty(tempMax) ? 100000 : int.Parse(tempMax);

		temp = cohortInfos.GameVersionMin.text;
		tempMax = cohortInfos.GameVersionMax.text;
		AnalyticsEngine.instance.cohortDefinition.gameVersion = cohortInfos.useGameVersion.isOn;
		if(cohortInfos.useGameVersion.isOn){
			usersNeeded = true;
			sessionsNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startgameversion = string.IsNullOrEmpty(temp) ? -1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endgameversion = string.IsNullOrEmpty(tempMax) ? 100000 : int.Parse(tempMax);

		temp = cohortInfos.WorkersMin.text;
		tempMax = cohortInfos.WorkersMax.text;
		AnalyticsEngine.instance.cohortDefinition.workers = cohortInfos.useWorkers.isOn;
		if(cohortInfos.useWorkers.isOn){
			usersNeeded = true;
			islandsNeeded = true;
		}
		// Workers default to 1..15 and campaign levels to 1..50 below, so these defaults do show
		// as numbers in the form when the filter is on.
		AnalyticsEngine.instance.cohortDefinition.startWorker = string.IsNullOrEmpty(temp) ? 1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endWorker = string.IsNullOrEmpty(tempMax) ? 15 : int.Parse(tempMax);

		temp = cohortInfos.KingLevelMin.text;
		tempMax = cohortInfos.KingLevelMax.text;
		AnalyticsEngine.instance.cohortDefinition.kingLevel = cohortInfos.useKingLevel.isOn;
		if(cohortInfos.useKingLevel.isOn){
			usersNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startKingLevel = string.IsNullOrEmpty(temp) ? -1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endKingLevel = string.IsNullOrEmpty(tempMax) ? 100000 : int.Parse(tempMax);

		temp = cohortInfos.PowerForceMin.text;
		tempMax = cohortInfos.PowerForceMax.text;
		AnalyticsEngine.instance.cohortDefinition.powerForce = cohortInfos.usePowerForce.isOn;
		if(cohortInfos.usePowerForce.isOn){
			usersNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startPowerForce = string.IsNullOrEmpty(temp) ? -1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endPowerForce = string.IsNullOrEmpty(tempMax) ? 100000 : int.Parse(tempMax);

		temp = cohortInfos.TownLevelMin.text;
		tempMax = cohortInfos.TownLevelMax.text;
		AnalyticsEngine.instance.cohortDefinition.townLevel = cohortInfos.useTownLevel.isOn;
		if(cohortInfos.useTownLevel.isOn){
			usersNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startTownLevel = string.IsNullOrEmpty(temp) ? -1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endTownLevel = string.IsNullOrEmpty(tempMax) ? 100000 : int.Parse(tempMax);

		temp = cohortInfos.PaymentCountMin.text;
		tempMax = cohortInfos.PaymentCountMax.text;
		AnalyticsEngine.instance.cohortDefinition.onlyPayers = cohortInfos.usePaymentCount.isOn;
		if(cohortInfos.usePaymentCount.isOn){
			usersNeeded = true;
		}
		// The payment-count fields fill the startLeastTime and endLeastTime range of the
		// onlyPayers filter.
		AnalyticsEngine.instance.cohortDefinition.startLeastTime = string.IsNullOrEmpty(temp) ? -1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endLeastTime = string.IsNullOrEmpty(tempMax) ? 100000 : int.Parse(tempMax);

		temp = cohortInfos.CampainLevelMin.text;
		tempMax = cohortInfos.CampainLevelMax.text;
		AnalyticsEngine.instance.cohortDefinition.campaignLevel = cohortInfos.useCampainLevel.isOn;
		if(cohortInfos.useCampainLevel.isOn){
			usersNeeded = true;
		}
		AnalyticsEngine.instance.cohortDefinition.startCampaignLevel = string.IsNullOrEmpty(temp) ? 1 : int.Parse(temp);
		AnalyticsEngine.instance.cohortDefinition.endCampaignLevel = string.IsNullOrEmpty(tempMax) ? 50 : int.Parse(tempMax);

		AnalyticsEngine.instance.cohortDefinition.minimumTutoStep = cohortInfos.useMinimumTutoStep.isOn;
		if(cohortInfos.useMinimumTutoStep.isOn){
			usersNeeded = true;
		}
		// An empty tutorial step gives -1, and getRootCohortValues shows it as "-1" since that
		// value skips setText.
		AnalyticsEngine.instance.cohortDefinition.minimumTutoStepValue = string.IsNullOrEmpty(cohortInfos.minimumTutoStep.text) ? -1 : int.Parse(cohortInfos.minimumTutoStep.text);
	}

	/// <summary>
	/// Writes the engine's definition into the widgets, the reverse of setRootCohortValues; dates
	/// become day, month and year fields without zero padding.
	/// </summary>
	public void getRootCohortValues(){
		cohortInfos.useCreationDate.isOn = AnalyticsEngine.instance.cohortDefinition.creation;
		cohortInfos.PlayerCreatedMinDateDay.text = AnalyticsEngine.instance.cohortDefinition.startCreation.Day.ToString();
		cohortInfos.PlayerCreatedMinDateMonth.text = AnalyticsEngine.instance.cohortDefinition.startCreation.Month.ToString();
		cohortInfos.PlayerCreatedMinDateYear.text = AnalyticsEngine.instance.cohortDefinition.startCreation.Year.ToString();
		cohortInfos.PlayerCreatedMaxDateDay.text = AnalyticsEngine.instance.cohortDefinition.endCreation.Day.ToString();
		cohortInfos.PlayerCreatedMaxDateMonth.text = AnalyticsEngine.instance.cohortDefinition.endCreation.Month.ToString();
		cohortInfos.PlayerCreatedMaxDateYear.text = AnalyticsEngine.instance.cohortDefinition.endCreation.Year.ToString();

		cohortInfos.useLastConnect.isOn = AnalyticsEngine.instance.cohortDefinition.lastConnect;
		cohortInfos.PlayerLastConnectMinDateDay.text = AnalyticsEngine.instance.cohortDefinition.startLastConnect.Day.ToString();
		cohortInfos.PlayerLastConnectMinDateMonth.text = AnalyticsEngine.instance.cohortDefinition.startLastConnect.Month.ToString();
		cohortInfos.PlayerLastConnectMinDateYear.text = AnalyticsEngine.instance.cohortDefinition.startLastConnect.Year.ToString();
		cohortInfos.PlayerLastConnectMaxDateDay.text = AnalyticsEngine.instance.cohortDefinition.endLastConnect.Day.ToString();
		cohortInfos.PlayerLastConnectMaxDateMonth.text = AnalyticsEngine.instance.cohortDefinition.endLastConnect.Month.ToString();
		cohortInfos.PlayerLastConnectMaxDateYear.text = AnalyticsEngine.instance.cohortDefinition.endLastConnect.Year.ToString();

		cohortInfos.useTownLevel.isOn = AnalyticsEngine.instance.cohortDefinition.townLevel;
		// Bounds of a disabled filter are shown empty, so the next form read turns them into the
		// defaults, e.g. a stored King level minimum of 5 with the filter off is read back as -1.
		cohortInfos.TownLevelMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startTownLevel, AnalyticsEngine.instance.cohortDefinition.townLevel);
		cohortInfos.TownLevelMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endTownLevel, AnalyticsEngine.instance.cohortDefinition.townLevel);

		cohortInfos.useKingLevel.isOn = AnalyticsEngine.instance.cohortDefinition.kingLevel;
		cohortInfos.KingLevelMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startKingLevel, AnalyticsEngine.instance.cohortDefinition.kingLevel);
		cohortInfos.KingLevelMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endKingLevel, AnalyticsEngine.instance.cohortDefinition.kingLevel);

		cohortInfos.usePowerForce.isOn = AnalyticsEngine.instance.cohortDefinition.powerForce;
		cohortInfos.PowerForceMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startPowerForce, AnalyticsEngine.instance.cohortDefinition.powerForce);
		cohortInfos.PowerForceMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endPowerForce, AnalyticsEngine.instance.cohortDefinition.powerForce);

		cohortInfos.useCampainLevel.isOn = AnalyticsEngine.instance.cohortDefinition.campaignLevel;
		cohortInfos.CampainLevelMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startCampaignLevel, AnalyticsEngine.instance.cohortDefinition.campaignLevel);
		cohortInfos.CampainLevelMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endCampaignLevel, AnalyticsEngine.instance.cohortDefinition.campaignLevel);

		cohortInfos.useBattles.isOn = AnalyticsEngine.instance.cohortDefinition.battle;
		cohortInfos.BattlesMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startBattle, AnalyticsEngine.instance.cohortDefinition.battle);
		cohortInfos.BattlesMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endBattle, AnalyticsEngine.instance.cohortDefinition.battle);

		cohortInfos.useShips.isOn = AnalyticsEngine.instance.cohortDefinition.ships;
		cohortInfos.ShipsMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startShips, AnalyticsEngine.instance.cohortDefinition.ships);
		cohortInfos.ShipsMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endShips, AnalyticsEngine.instance.cohortDefinition.ships);

		cohortInfos.useWorkers.isOn = AnalyticsEngine.instance.cohortDefinition.workers;
		cohortInfos.WorkersMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startWorker, AnalyticsEngine.instance.cohortDefinition.workers);
		cohortInfos.WorkersMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endWorker, AnalyticsEngine.instance.cohortDefinition.workers);

		cohortInfos.useFirstLoose.isOn = AnalyticsEngine.instance.cohortDefinition.loseBoat;
		cohortInfos.FirstLooseMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startLosingBoat, AnalyticsEngine.instance.cohortDefinition.loseBoat);
		cohortInfos.FirstLooseMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endLosingBoat, AnalyticsEngine.instance.cohortDefinition.loseBoat);

		cohortInfos.useFirstLoggingFb.isOn = AnalyticsEngine.instance.cohortDefinition.facebook;
		cohortInfos.FirstLoggingFbMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startFacebookLog, AnalyticsEngine.instance.cohortDefinition.facebook);
		cohortInfos.FirstLoggingFbMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endFacebookLog, AnalyticsEngine.instance.cohortDefinition.facebook);

		cohortInfos.useGoldMineLevel.isOn = AnalyticsEngine.instance.cohortDefinition.goldMine;
		cohortInfos.GoldMineLevelMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startgoldminelevel, AnalyticsEngine.instance.cohortDefinition.goldMine);
		cohortInfos.GoldMineLevelMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endgoldminelevel, AnalyticsEngine.instance.cohortDefinition.goldMine);

		cohortInfos.useManaWellLevel.isOn = AnalyticsEngine.instance.cohortDefinition.manaWell;
		cohortInfos.ManaWellLevelMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startmanawelllevel, AnalyticsEngine.instance.cohortDefinition.manaWell);
		cohortInfos.ManaWellLevelMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endmanawelllevel, AnalyticsEngine.instance.cohortDefinition.manaWell);

		cohortInfos.useGameVersion.isOn = AnalyticsEngine.instance.cohortDefinition.gameVersion;
		cohortInfos.GameVersionMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startgameversion, AnalyticsEngine.instance.cohortDefinition.gameVersion);
		cohortInfos.GameVersionMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endgameversion, AnalyticsEngine.instance.cohortDefinition.gameVersion);

		cohortInfos.usePaymentCount.isOn = AnalyticsEngine.instance.cohortDefinition.onlyPayers;
		cohortInfos.PaymentCountMin.text = setText(AnalyticsEngine.instance.cohortDefinition.startLeastTime, AnalyticsEngine.instance.cohortDefinition.onlyPayers);
		cohortInfos.PaymentCountMax.text = setText(AnalyticsEngine.instance.cohortDefinition.endLeastTime, AnalyticsEngine.instance.cohortDefinition.onlyPayers);

		cohortInfos.useFirstPayment.isOn = AnalyticsEngine.instance.cohortDefinition.firstPurchase;
		// First-payment dates are always written in full, so a following form read finds all three
		// parts filled and parses them.
		cohortInfos.FirstPaymentMinDateDay.text = AnalyticsEngine.instance.cohortDefinition.startFirstPurchase.Day.ToString();
		cohortInfos.FirstPaymentMinDateMonth.text = AnalyticsEngine.instance.cohortDefinition.startFirstPurchase.Month.ToString();
		cohortInfos.FirstPaymentMinDateYear.text = AnalyticsEngine.instance.cohortDefinition.startFirstPurchase.Year.ToString();
		cohortInfos.FirstPaymentMaxDateDay.text = AnalyticsEngine.instance.cohortDefinition.endFirstPurchase.Day.ToString();
		cohortInfos.FirstPaymentMaxDateMonth.text = AnalyticsEngine.instance.cohortDefinition.endFirstPurchase.Month.ToString();
		cohortInfos.FirstPaymentMaxDateYear.text = AnalyticsEngine.instance.cohortDefinition.endFirstPurchase.Year.ToString();

		cohortInfos.useDevice.isOn = AnalyticsEngine.instance.cohortDefinition.devices;
		cohortInfos.Ios.isOn = AnalyticsEngine.instance.cohortDefinition.iOSDevice;
		cohortInfos.Android.isOn = AnalyticsEngine.instance.cohortDefinition.androidDevice;

		cohortInfos.useCountry.isOn = AnalyticsEngine.instance.cohortDefinition.country;
		cohortInfos.country.text = string.Empty;
		// Joins the list with ", " and then cuts the trailing separator, e.g. FR and US give "FR,
		// US, " and then "FR, US".
		if(AnalyticsEngine.instance.cohortDefinition.allCountry != null && AnalyticsEngine.instance.cohortDefinition.allCountry.Count > 0){
			for(int i=0; i<AnalyticsEngine.instance.cohortDefinition.allCountry.Count; i++){
				cohortInfos.country.text += AnalyticsEngine.instance.cohortDefinition.allCountry[i]+", ";
			}
			cohortInfos.country.text = cohortInfos.country.text.Substring(0, cohortInfos.country.text.Length-2);
		}else{
			cohortInfos.country.text = string.Empty;
		}

		cohortInfos.useDeviceName.isOn = AnalyticsEngine.instance.cohortDefinition.deviceName;
		cohortInfos.deviceName.text = string.Empty;
		if(AnalyticsEngine.instance.cohortDefinition.allDeviceName != null && AnalyticsEngine.instance.cohortDefinition.allDeviceName.Count > 0){
			for(int i=0; i<AnalyticsEngine.instance.cohortDefinition.allDeviceName.Count; i++){
				cohortInfos.deviceName.text += AnalyticsEngine.instance.cohortDefinition.allDeviceName[i]+", ";
			}
			// Same join as for countries; an empty or null list leaves the field empty.
			cohortInfos.deviceName.text = cohortInfos.deviceName.text.Substring(0, cohortInfos.deviceName.text.Length-2);
		}else{
			cohortInfos.deviceName.text = string.Empty;
		}

		cohortInfos.useMinimumTutoStep.isOn = AnalyticsEngine.instance.cohortDefinition.minimumTutoStep;
		cohortInfos.minimumTutoStep.text = AnalyticsEngine.instance.cohortDefinition.minimumTutoStepValue.ToString();
	}

	/// <summary>
	/// Returns the number as text, or an empty string when the filter is off or the value falls
	/// outside 0..99999, e.g. -1 and 100000 both give "" while 5 gives "5".
	/// </summary>
	public string setText(int value, bool isActive=true){
		if(value < 0 || value > 99999 || !isActive){
			return string.Empty;
		}else{
			return value.ToString();
		}
	}

}
