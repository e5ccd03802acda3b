using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the player afresh: no objects, no scenes, an empty save, a fixed random seed.
public abstract class GameTest : IDisposable {
	protected GameTest() {
		Debug.printLogs = false;
		Host.Reset();
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.InitState(1);
	}

	/// <summary>
	/// Reset again on the way out, so nothing a test builds lives on into the next.
	/// </summary>
	public void Dispose() {
		Host.Reset();
	}
}
