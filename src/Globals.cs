/*
 * Acts as the scene's shared hub, reachable through the static me that Awake assigns. Awake wires
 * checkpoints, the cutscene canvas and audio. Start starts music, hides the GUI briefly and
 * records level progress. Update carries out a requested exit only once Transitions.inProgress
 * drops to 0, and runs the frame-counted GUI and cutscene timers and the water volume. ExitTo,
 * ToggleGUI and ToggleCutscene only set state that Update acts on later, and paused is the static
 * flag the other scripts poll.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Globals : MonoBehaviour
{
	//Instance
	public static Globals me;

	/// <summary>
	/// -1 is written back by Restart, Quit and the exitTo 3 branch, so a fresh load starts with no
	/// checkpoint.
	/// </summary>
	public static int lastCheckPoint=-1;
	public Camera cam;
	public GameObject[] guiObjects;
	public GameObject cutsceneCanvas;
	/// <summary>
	/// Both timers count frames, not seconds, since Update subtracts one per call.
	/// </summary>
	int closeCutsceneTimer=0, showGUITimer=0;
	bool GUIInvoked;

	[HideInInspector]
	public GameObject cutsceneArrow;

	public GameObject npcPromptPrefab;
	public GameObject speechBubblePrefab;
	public GameObject bulletPrefab;
	public Sprite[] sprBulletNormal, sprBulletHit, sprBulletEnemy, sprBulletEnemyHit;
	public float speedBulletNormal, speedBulletHit, speedBulletEnemy, speedBulletEnemyHit;
	public LayerMask bulletTargets, bulletEnemyTargets;
	public Transform[] checkPoints;
	public const float maxDropDist=4f;
	public GameObject splashPrefab;
	public const float splashOffset=7f/16f;
	public AudioSource auWater;
	bool enableWater;
	/// <summary>
	/// Update lowers this target toward 0 at waterDropSpeed per second while the volume chases it
	/// at waterTargetSpeed. For example, a target of 1 gives, 0.1 s later, a target of 0.7 and a
	/// volume raised by up to 0.5.
	/// </summary>
	public float waterTargetVolume;
	public const float waterTargetSpeed=5f, waterDropSpeed=3f;
	public const float fallThres=0.1f;

	public static bool paused=false;
	//Tracks the paused state for the water sound
	bool isPaused=false;

	public int exitTo=0; //1 restart
	public int exitToLevel;

	/// <summary>
	/// This one-slot buffer is shared by DropOnGround, so only the first hit is kept.
	/// </summary>
	public static RaycastHit2D[] rHit=new RaycastHit2D[1];

	//Music
	PauseHandler handlePause;
	AudioSource au;
	public int validLevelMin, validLevelMax;
	public bool stopMusic;
	public AudioClip changeMusic;
	public float musicDelay;

	void Awake()
	{
		if(me) Debug.LogWarning("Duplicate Globals");
		me=this;
		Bullet.InitPool();

		//Get cutscene canvas
		cutsceneCanvas=cam.transform.GetChild(0).gameObject;

		//Get cutscene arrow ref
		cutsceneArrow=cutsceneCanvas.transform.Find("arrow").gameObject;

		//Assign checkpoint indices
		for(int i=0; i<checkPoints.Length; i++)
		{
			// A trigger's index is its position in checkPoints; entries without the component are
			// skipped.
			CheckPointTrigger cpt=checkPoints[i].GetComponent<CheckPointTrigger>();
			if(cpt!=null) cpt.index=i;
		}

		enableWater=auWater!=null;

		handlePause=GetComponent<PauseHandler>();
		au=GetComponent<AudioSource>();
	}

	void Start()
	{
		if(musicDelay>0) Invoke("PlayMusic", musicDelay);
		else PlayMusic();

		// Build index 1 counts as the main menu, so the GUI delay and unlock tracking are skipped
		// there.
		if(isMainMenu()) return;

		if(!GUIInvoked)
		{
			// Skipped if ToggleGUI already ran. Otherwise the GUI reappears after 30 frames, but
			// those frames are counted only while no transition runs.
			ToggleGUI(false, false);
			showGUITimer=30;
		}

		int sceneIndex=SceneManager.GetActiveScene().buildIndex;

		if(sceneIndex >= validLevelMin && sceneIndex <= validLevelMax)
		{
			int unlocked=PlayerPrefs.GetInt("unlockedlevels", 0);
			// A stored value outside the range counts as validLevelMin. Example: min 2, max 6,
			// stored 0 becomes 2, so loading scene 3 saves 3.
			if(unlocked < validLevelMin || unlocked > validLevelMax) unlocked=validLevelMin;
			if(sceneIndex > unlocked)
			{
				PlayerPrefs.SetInt("unlockedlevels", sceneIndex);
				PlayerPrefs.Save();
			}
		}
	}

	void Update()
	{
		// exitTo is set by ExitTo and acted on only after the fade-out finishes: 1 restarts, 3
		// loads a level, any other nonzero value quits. exitToLevel 1 maps to scene validLevelMin.
		if(exitTo!=0 && Transitions.inProgress==0)
		{
			if(exitTo==1) Restart();
			else if(exitTo==3)
			{
				lastCheckPoint=-1;
				Platformer2D.lastHp=Platformer2D.hpMax;
				Shooter.unlockedGuns=0;
				SceneManager.LoadScene(validLevelMin+exitToLevel-1);
			}
			else Quit();
		}

		if(showGUITimer>0 && Transitions.inProgress==0)
		{
			showGUITimer--;
			if(showGUITimer==0) ToggleGUI(true, true);
		}

		if(closeCutsceneTimer>0)
		{
			closeCutsceneTimer--;
			// ToggleCutscene(false) sets 2, so the canvas hides two Updates later.
			if(closeCutsceneTimer == 0) cutsceneCanvas.SetActive(false);
		}

		if(enableWater)
		{
			//Toggle water sound on pause
			if(isPaused != paused)
			{
				isPaused=paused;
				// Pause and UnPause are called only when the flag changes, not every frame.
				if(paused) auWater.Pause();
				else auWater.UnPause();
			}

			//Adjust water sound volume
			if(!paused)
			{
				auWater.volume=Mathf.MoveTowards(auWater.volume, waterTargetVolume, waterTargetSpeed*Time.deltaTime);
				waterTargetVolume=Mathf.MoveTowards(waterTargetVolume, 0, waterDropSpeed*Time.deltaTime);
			}
		}
	}

	//Quick restart
	public void Restart()
	{
		lastCheckPoint=-1;
		Platformer2D.lastHp=Platformer2D.hpMax;
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}

	public void Quit()
	{
		if(isMainMenu()) Application.Quit();
		else
		{
			Shooter.unlockedGuns=0;
			lastCheckPoint=-1;
			Platformer2D.lastHp=Platformer2D.hpMax;
			SceneManager.LoadScene(0);
		}
	}

	//Wrapper to reveal ExitTo as button callback
	public void CallExitTo(int to)
	{
		ExitTo(to);
	}

	public static void ExitTo(int to)
	{
		// Only the first request sticks, since exitTo stays nonzero until a scene loads. Unpausing
		// comes before setting exitTo because PauseHandler.Pause returns early once exitTo is
		// nonzero.
		if(me.exitTo>0) return;
		me.handlePause.Pause(false, false);
		me.exitTo=to;
		Transitions.Variant transVar=Transitions.Variant.DIR_DOWN;
		// Restart slides left, level select slides right, and everything else slides down.
		if(to==1) transVar=Transitions.Variant.DIR_LEFT;
		else if(to==3) transVar=Transitions.Variant.DIR_RIGHT;
		Transitions.StartFade(Transitions.Type.FADEOUT, transVar);
	}

	public static void DropOnGround(Transform tr, Vector2 posOffset)
	{
		// Only the terrain layer is hit, within maxDropDist below the offset point.
		if(Physics2D.RaycastNonAlloc((Vector2)tr.position + posOffset, Vector2.down, rHit, maxDropDist, ZombieAI.terrainMask) > 0)
		{
			// A Rigidbody2D is moved while kinematic with its velocity cleared, then the transform
			// is set too. Example: offset (0,-0.5) and a hit at y=2 leaves the object at y=2.5,
			// with the offset point on the ground.
			Rigidbody2D rb=tr.GetComponent<Rigidbody2D>();
			if(rb)
			{
				//Carefully handle Rigidbody2D Dynamic
				rb.isKinematic=true;
				rb.position=rHit[0].point - posOffset;
				rb.velocity=Vector2.zero;
				rb.isKinematic=false;
			}
			tr.position=rHit[0].point - posOffset;
		}
		else Debug.LogWarning(tr+" drop failed");
	}

	public static void ToggleCutscene(bool show)
	{
		//Switch off in 2 frames
		if(me && me.cutsceneCanvas)
		{
			if(show)
			{
				me.cutsceneCanvas.SetActive(true);
				// Showing cancels any close still pending.
				me.closeCutsceneTimer=0;
			}
			else me.closeCutsceneTimer=2;
		}
	}

	//Indiscriminately toggle all hard object (UI, safe controls) visibility
	public static void ToggleGUI(bool show, bool instant=false)
	{
		me.GUIInvoked=true;
		// A non-instant show waits two frames. Hiding, or an instant show, applies at once,
		// cancels a pending show and skips null entries.
		if(show && !instant) me.showGUITimer=2;
		else
		{
			me.showGUITimer=0;
			foreach(GameObject go in me.guiObjects)
			{
				if(go) go.SetActive(show);
			}
		}
	}

	public static bool isMainMenu()
	{
		return SceneManager.GetActiveScene().buildIndex==1;
	}

	public void ClickSound(float pitch=1)
	{
		if(au)
		{
			// A pitch of zero or below falls back to 1.
			if(pitch <= 0) au.pitch=1;
			else au.pitch=pitch;
			au.Play();
		}
	}

	//Called on Start, delayed by musicDelay if set
	public void PlayMusic()
	{
		// changeMusic takes priority over stopMusic; with neither set, the current music keeps
		// playing.
		if(changeMusic) Music.FadeToClip(changeMusic);
		else if(stopMusic) Music.FadeToClip(null);
	}
}
