/*
 * Keeps three lists of task names shared by every LocalTask: registered, currently running and
 * finished. The lists allow duplicates, and Remove drops only the first match.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PlayerIOClient;

public class LocalTasksManager : MonoBehaviour {
    private static LocalTasksManager mInst;
    public List<string> currentRunningTasks = new List<string>();
    public List<string> localTasks = new List<string>();
    public List<string> lastFinishedTasks = new List<string>();

	#region interface

    public static LocalTasksManager instance {
		get {
			return mInst;
        }
	}

    /// <summary>
    /// Only the first instance becomes the singleton. It is set in Awake, which runs before
    /// LocalTask.Start registers a task.
    /// </summary>
    void Awake()
    {
        if (mInst == null)
            mInst = this;
        DontDestroyOnLoad(this);
    }


    public void registerTask(string taskName) {
        localTasks.Add(taskName);
    }

    public void removeTask(string taskName) {
        localTasks.Remove(taskName);
    }

	#endregion

}
