/*
 * Pauses and resumes every AudioSource on its object whenever Globals.paused changes.
 */
using UnityEngine;

public class PausableAudio : MonoBehaviour
{
	AudioSource[] au;
	bool isPaused;

	void Start()
	{
		au=GetComponents<AudioSource>();
	}

	void Update()
	{
		if(isPaused != Globals.paused)
		{
			isPaused=Globals.paused;
			if(isPaused)
			{
				foreach(AudioSource source in au) source.Pause();
			}
			else
			{
				foreach(AudioSource source in au) source.UnPause();
			}
		}
	}
}
