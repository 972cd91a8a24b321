// The root objects of each program's scene, as the scene held them. Scenes, prefabs and levels are
// not written: only the singletons that the programs' code finds at start.
using UnityEngine;

static class Scenes
{
	// The admin tool (the scene "Administration").
	public static void Administration() {
		new GameObject("LocalTasksManager").AddComponent<LocalTasksManager>();
	}

	// The game client's first scene: none of its root objects is in the build yet.
	public static void Game() {
	}
}
