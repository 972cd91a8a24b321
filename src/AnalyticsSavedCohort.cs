/*
 * A row for one saved cohort file: editing the title renames the saved definition through
 * AnalyticsEngine, and the row's buttons load the cohort into the master board or delete it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsSavedCohort : MonoBehaviour {

	public string fileName;
	public InputField title;
	public Text date;
	public AnalyticsBoardCohort master;
	public CohortDefinition def;
    // Use this for initialization
    public void Start () {
	
		if(title != null)
			title.text = fileName;
	}
	
	public void endEdit(string s){
		
		// The engine's return value becomes the new fileName, and Start runs again so the field
		// shows it.
		fileName = AnalyticsEngine.instance.saveMoveDef(fileName,s);
		this.Start();
	}
	public void loadCohort(){
		
		master.loadCohort(this);
	}
	
	public void deleteCohort(){
		
		AnalyticsEngine.instance.deleteMoveDef(fileName);
		GameObject.Destroy(this.gameObject);
	}
	
}
