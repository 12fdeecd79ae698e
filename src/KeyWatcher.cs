using UnityEngine;

//Script for detecting any press in 2 frames (1+ updates in-between)
public class KeyWatcher : MonoBehaviour
{
	public bool gotPress;

	void Update()
	{
		if(Globals.paused) return;

		// The flag stays set once raised. The owner is expected to read and clear it.
		if(SpeechBubble.GetKeyContinue())
		{
			gotPress=true;
		}
	}
}
