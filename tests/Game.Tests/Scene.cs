using System;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time, each from a fresh start.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Scene : IDisposable
{
	protected Scene() {
		EngineLoop.Reset();
		Debug.errors.Clear();
	}

	public void Dispose() {
		EngineLoop.Reset();
	}

	// An inactive object: its components are filled in as a scene would hold them, then it is
	// activated, which awakes them.
	protected static T Build<T>(string name, out GameObject go) where T : Component {
		go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}
}
