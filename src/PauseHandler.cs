/*
 * Opens and closes the pause menu on Escape or loss of focus, and sets Globals.paused and the time
 * scale.
 */
using UnityEngine;

public class PauseHandler : MonoBehaviour
{
	[HideInInspector]
	public GameObject pausemenu;
	PauseMenu pmenu;
	public GameObject pausemenuPrefab;

	public PauseMenu[] pauseInterceptors;

	bool hasInit;
	void Init()
	{
		if(hasInit) return;
		hasInit=true;

		pausemenu=Instantiate(pausemenuPrefab);
		pausemenu.SetActive(false);
		pmenu=pausemenu.GetComponent<PauseMenu>();
	}

	void Update()
	{
		//Delayed instantiation
		if(!hasInit) Init();

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			//Exit subpanel
			if(Globals.paused)
			{
				// While paused, Escape only calls the menu's ExitSub and does not unpause.
				pmenu.ExitSub();
			}
			//Toggle the base panel
			else Pause(!Globals.paused);
		}
	}

	public void Pause(bool pause, bool silent=false)
	{
		// Ignored if nothing would change or an exit is underway.
		if(pause == Globals.paused || Globals.me.exitTo != 0) return;

		Init();

		//Override pause panel
		bool intercepted=false;
		foreach(PauseMenu pm in pauseInterceptors)
		{
			if(pm.gameObject.activeSelf)
			{
				// The first active interceptor that closes a subpanel, or can close, takes the
				// request, so the main pause state stays as it was.
				if(pm.ExitSub() || pm.canClose)
				{
					intercepted=true;
					break;
				}
			}
		}

		if(!intercepted)
		{
			Globals.paused=pause;

			pmenu.launchSilent=silent;
			pausemenu.SetActive(pause);
			// The main menu never freezes time.
			if(Globals.isMainMenu()) Time.timeScale=1;
			else Time.timeScale = (pause)? 0 : 1;
		}
	}

	void OnApplicationFocus(bool focus)
	{
		// Losing focus pauses only after Init has run, with the sound silenced.
		if(!focus && hasInit)
		{
			//Pause but don't play silent sound
			Pause(true, true);
		}
	}
}
