/*
 * Tracks a task by its GameObject name in the LocalTasksManager lists: Start registers it,
 * taskBegun marks it running, and taskEnded moves it from the running list to the finished list.
 */
using UnityEngine;

public class LocalTask : MonoBehaviour {

	public LocalTask() {}

    protected void Start() {
        LocalTasksManager.instance.registerTask(gameObject.name);
    }

	public void taskBegun() {
		LocalTasksManager.instance.currentRunningTasks.Add(gameObject.name);
    }

    public void taskEnded() {
        LocalTasksManager.instance.currentRunningTasks.Remove(gameObject.name);
        LocalTasksManager.instance.lastFinishedTasks.Add(gameObject.name); 
    }

	void Update () {
	}

}
