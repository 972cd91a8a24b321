using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main panel of the admin tool. Shows the state of the server routines that ServerTasksManager
/// runs; ServerTasksManager calls updateRoutine at each step.
/// </summary>
public class AdminMainUIManager : MonoBehaviour
{
	public static AdminMainUIManager instance;

	public Text routineStatus;
	public Text routineFrequency;
	public Text lastRoutine;
	public Text routineCallsCount;

	void Awake()
	{
		if (instance == null) instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void updateRoutine()
	{
		ServerTasksManager tasks = ServerTasksManager.instance;
		routineStatus.text = tasks.routineEnabled ? "Routines running" : "Routines stopped";
		routineStatus.color = tasks.routineEnabled ? Color.green : Color.red;
		routineFrequency.text = tasks.currentRoutinesType.ToString();
		// callRoutine records the name in currentRoutineCalled before it calls this, but sets
		// lastRoutineCalled only afterwards.
		lastRoutine.text = tasks.currentRoutineCalled.Count > 0 ? tasks.currentRoutineCalled[tasks.currentRoutineCalled.Count - 1] : tasks.lastRoutineCalled;
		routineCallsCount.text = tasks.numberOfRoutineCalls.ToString();
	}
}
