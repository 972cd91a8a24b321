/*
 * Tests LocalTasksManager, the single manager that records task names. A task's GameObject name
 * shows up in localTasks only after one engine frame. Calling taskBegun and taskEnded on the task
 * then moves that name through currentRunningTasks and lastFinishedTasks.
 */
using UnityEngine;
using Xunit;

public class LocalTasksTests : Scene
{
	[Fact]
	public void TaskRegistersOnStartThenBeginsAndEnds() {
		new GameObject("LocalTasksManager").AddComponent<LocalTasksManager>();
		LocalTask task = new GameObject("TaskPompage").AddComponent<LocalTask>();
		Assert.Empty(LocalTasksManager.instance.localTasks);

		EngineLoop.Frame();
		Assert.Equal(new[] { "TaskPompage" }, LocalTasksManager.instance.localTasks);

		task.taskBegun();
		Assert.Equal(new[] { "TaskPompage" }, LocalTasksManager.instance.currentRunningTasks);
		task.taskEnded();
		// A second taskEnded on a task that is no longer running still appends its name to
		// lastFinishedTasks, while currentRunningTasks stays empty.
		task.taskEnded();
		Assert.Empty(LocalTasksManager.instance.currentRunningTasks);
		Assert.Equal(new[] { "TaskPompage", "TaskPompage" }, LocalTasksManager.instance.lastFinishedTasks);

		LocalTasksManager.instance.removeTask("TaskPompage");
		// Removing a name that is already gone must not throw; localTasks ends empty either way.
		LocalTasksManager.instance.removeTask("TaskPompage");
		Assert.Empty(LocalTasksManager.instance.localTasks);
	}

	[Fact]
	public void FirstManagerStaysUntilDestroyedAtTheEndOfTheFrame() {
		var first = new GameObject("LocalTasksManager").AddComponent<LocalTasksManager>();
		new GameObject("Other").AddComponent<LocalTasksManager>();
		Assert.Same(first, LocalTasksManager.instance);

		Object.Destroy(first.gameObject);
		// Object.Destroy takes effect at the end of the frame, so instance still refers to the
		// first manager until EngineLoop.Frame runs.
		Assert.True(LocalTasksManager.instance != null);
		EngineLoop.Frame();
		Assert.True(LocalTasksManager.instance == null);
	}
}
