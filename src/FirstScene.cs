using UnityEngine;
using UnityEngine.SceneManagement;

public class FirstScene : MonoBehaviour {

	// The first scene at startup will always be Scene 0
	
	// Update is called once per frame
	void Update () {
		int next = SceneManager.GetActiveScene ().buildIndex + 1;
		// Loads the next build scene once. In the last scene, the loop keeps checking and does
		// nothing.
		if (next < SceneManager.sceneCountInBuildSettings) {
			SceneManager.LoadScene (next);
			enabled = false;
			return;
		}
	}
}
