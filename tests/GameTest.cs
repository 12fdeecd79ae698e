using System;
using System.IO;
using UnityEngine;
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>Each test starts the host afresh (statics reset, prefs in a temporary file, a fixed seed) and ends with no exception logged.</summary>
[Collection("engine")]
public abstract class GameTest : IDisposable
{
	protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

	protected GameTest() { Host.Start(prefsFile: prefs); }

	/// <summary>Loads a scene through the host's registration and lets it start.</summary>
	protected static void Load(int scene, int frames = 1)
	{
		Engine.LoadScene(scene);
		Host.Frames(frames);
	}

	protected static void Frames(int n, params KeyCode[] keys) => Host.Frames(n, keys);
	protected static string Run(string command) => Host.Run(command);

	/// <summary>Runs frames holding keys until the condition holds; false if it never does within max frames.</summary>
	protected static bool Until(Func<bool> done, int max, params KeyCode[] keys)
	{
		for (int i = 0; i < max && !done(); i++) Frames(1, keys);
		return done();
	}
	protected static GameObject Find(string name) => Host.Find(name);
	protected static T Get<T>(string name) where T : Component => Host.Find(name).GetComponent<T>();
	protected static Platformer2D Player => Platformer2D.list[0];
	protected static int Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

	public void Dispose()
	{
		File.Delete(prefs);
		Assert.Equal(0, UnityEngine.Debug.exceptions);
	}
}
