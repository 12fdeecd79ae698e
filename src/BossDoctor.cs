/*
 * The boss is driven entirely from Update, and only once the ScenarioHC and ScenarioSimple
 * components are disabled. Each frame it pauses audio along with the game and applies a saved
 * checkpoint once. It shows the hp bar unless a transition is running and starts a retreat when hp
 * runs out. It also steps the shield blink and hit flash, and flies the boss. Movement goes in
 * stages: first to the phase's start point, then back and forth between roaming the phase's points
 * and hovering to attack. Bullets and batteries lower hp from outside; Rally ends a retreat and
 * refills hp for the new phase.
 */
using UnityEngine;

/// <summary>
/// Flying boss with three phases (0..2); hpMax, initPoint, roamPoints and the per-phase arrays need
/// an entry for each phase, hpMax and initPoint one more for phase 3 after the last defeat, and
/// the gun arrays for guns 0 and 1.
/// </summary>
public class BossDoctor : MonoBehaviour {
	private ScenarioHC scenarioHC;
	private ScenarioSimple scenarioSimple;

	public SpriteRenderer[] shield;
	public int[] shieldBlinkIntervals;
	/// <summary>
	/// Counts Update frames, not seconds, up to the last entry of shieldBlinkIntervals.
	/// </summary>
	private int shieldBlinkTimer;
	private bool shieldNextState = true;
	public float shieldOffDur = 0.1f;
	private float shieldOffTimer;

	public int phase;
	private bool[] passedInitPoint;
	public Transform[] initPoint;
	[System.Serializable]
	public class PointSet {
		public Transform[] point;
	}
	public PointSet[] roamPoints;
	private int curPoint;
	/// <summary>
	/// 1 or -1 walks roamPoints forward or backward; 0 means hovering near the player and
	/// attacking.
	/// </summary>
	private int roamDirection = 1;
	private float roamTimer;
	public float roamInterval;
	public float flySpeed = 7;

	private bool movedIn;
	public float matchSpeedFactor = 0.5f;
	public float moveInDist = 5;
	public float moveInActiveDist = 2;
	/// <summary>
	/// The x position the boss holds while hovering. It shifts by moveInDist as the player comes
	/// near.
	/// </summary>
	private float moveInX;

	private Transform barrel;
	public float[] shootInterval;
	private float shootTimer;
	public float[] inaccuracy;
	public int[] pellets;
	public float[] bulletLifetime;
	public float[] bulletSpeed;
	private int nextShot;
	public float chargeDelay;
	private float chargeTimer;

	public const float flashDur = 0.1f;
	private float flashTimer;
	private SpriteRenderer rndrCharge;
	private PropAnim[] anims;
	private SpriteMask mask;
	private SpriteRenderer flash;
	private Collider2D coll;

	private AudioSource[] au;
	public AudioClip[] auShoot;
	public AudioClip auCharge;

	public int[] hpMax;
	public int hp;
	public GameObject hpCanvas;
	public UnityEngine.UI.Image hpBar;
	public float hpBarSlide = 0.5f;
	private RectTransform hpBarTr;
	private Color hpColor;
	private bool showHp;

	public PropAnim[] shieldBlinker;
	public bool retreating;
	public float elevatorDelay = 1.5f;
	public Elevator[] retreatElevator;

	public ZombieDoor[] doors;
	public float doorInterval;
	private float doorTimer;

	public ZombieDoor[] catDoors;

	private bool checkpointLoaded;
	public GameObject firstElevatorPanel;

	private bool isPaused;

	public AudioClip startMusic;

	private void Start(){
		scenarioHC = GetComponent<ScenarioHC>();
		scenarioSimple = GetComponent<ScenarioSimple>();
		passedInitPoint = new bool[initPoint.Length];
		anims = GetComponents<PropAnim>();
		barrel = transform.Find("barrel");
		au = GetComponents<AudioSource>();
		mask = GetComponent<SpriteMask>();
		flash = transform.Find("flash").GetComponent<SpriteRenderer>();
		rndrCharge = transform.Find("charge").GetComponent<SpriteRenderer>();
		coll = GetComponent<Collider2D>();
		hp = hpMax[0];
		hpBarTr = hpBar.GetComponent<RectTransform>();
		hpColor = hpBar.color;
		Music.FadeToClip(startMusic);
	}

	private void Update(){
		if(isPaused != Globals.paused){
			isPaused = Globals.paused;
			if(isPaused){
				foreach(AudioSource a in au) a.Pause();
			} else {
				foreach(AudioSource a in au) a.UnPause();
			}
		}
		if(Globals.paused) return;

		if(scenarioHC.enabled || scenarioSimple.enabled) return;

		bool transitioning = Globals.me.cutsceneCanvas.activeSelf ||
			Transitions.inProgress > 0;

		if(!checkpointLoaded){
			checkpointLoaded = true;
			// After any checkpoint, the blink counter starts at its end, so the shield opening
			// sequence is not replayed.
			if(Globals.lastCheckPoint > 0) shieldBlinkTimer = shieldBlinkIntervals[shieldBlinkIntervals.Length - 1];
			// Setting hp to 0 starts a retreat later in this same Update. At checkpoint 2, phase 0
			// is skipped first, so the retreat uses retreatElevator[1] and the boss moves on to
			// phase 2.
			if(Globals.lastCheckPoint == 1){
				hp = 0;
			} else if(Globals.lastCheckPoint == 2){
				phase++;
				transform.position = initPoint[1].position;
				hp = 0;
				firstElevatorPanel.SetActive(false);
			}
		}

		// showHp is flipped only when it matches transitioning, so SetActive runs just on changes.
		if(showHp == transitioning){
			showHp = !transitioning;
			hpCanvas.SetActive(showHp);
		}
		if(showHp){
			Vector3 s = hpBarTr.localScale;
			// The bar's x scale moves toward hp / hpMax at hpBarSlide per second. For example, hp
			// 5 of 10 gives 0.5, which takes one second to reach from a full bar at a slide of
			// 0.5.
			float target = (float)hp / hpMax[phase];
			if(flashTimer > 0){
				hpBar.color = Color.white;
			} else {
				hpBar.color = hpColor;
			}
			s.x = Mathf.MoveTowards(s.x, target, hpBarSlide * Time.deltaTime);
			hpBarTr.localScale = s;
		}

		// A defeat is handled only once, guarded by retreating. It triggers the current phase's
		// elevator, opens its cat door if one is set, and advances the phase.
		if(hp <= 0 && !retreating){
			retreating = true;
			foreach(PropAnim p in shieldBlinker) p.enabled = true;
			coll.enabled = false;
			chargeTimer = 0;
			rndrCharge.enabled = false;
			if(phase <= 2){
				retreatElevator[phase].Trigger(elevatorDelay);
				if(catDoors[phase]) catDoors[phase].delta = 1;
				phase++;
			}
		}
		// While the retreat elevator is still rising and already above the first player,
		// EmergencyReturn is called on it every frame this holds.
		if(retreating && phase <= 2 &&
		   retreatElevator[phase-1].velocity > 0 &&
		   retreatElevator[phase-1].transform.position.y > 
		   Platformer2D.list[0].transform.position.y){
			retreatElevator[phase-1].EmergencyReturn();
		}

		if(!retreating){
			// doorTimer runs in every phase while the boss is not retreating, but only phase 1
			// opens the zombie doors.
			doorTimer += Time.deltaTime;
			if(doorTimer > doorInterval) {
				doorTimer = 0;
				if(phase == 1) foreach(ZombieDoor door in doors) door.delta = 1;
			}
		}

		// The current shield state is read from shield[0], and both renderers are always switched
		// together.
		bool curState = shield[0].enabled;
		bool nextState = curState;
		int lastInterval = shieldBlinkIntervals[shieldBlinkIntervals.Length - 1];
		// While counting, the shield is off only on frames equal to an interval entry. With
		// {3,6,10}, it turns off at frames 3, 6 and 10. After the last entry, shieldNextState
		// decides the state.
		if(shieldBlinkTimer < lastInterval){
			foreach(PropAnim p in shieldBlinker) p.enabled = false;
			shieldBlinkTimer++;
			nextState = true;
			for(int i=0; i<shieldBlinkIntervals.Length; i++){
				if(shieldBlinkTimer == shieldBlinkIntervals[i]) {
					nextState = false;
					break;
				}
			}
		} else {
			nextState = shieldNextState;
		}
		// wait a bit to turn shield back on
		if(nextState && !curState){
			// Turning the shield back on waits until shieldOffDur has passed while off. A
			// one-frame off request therefore shows as a gap of about 0.1 s.
			shieldOffTimer += Time.deltaTime;
			if(shieldOffTimer > shieldOffDur){
				shieldOffTimer = 0;
			} else {
				nextState = false;
			}
		}
		// check transition
		if(nextState != curState){
			shield[0].enabled = nextState;
			shield[1].enabled = nextState;
		}

		if(flashTimer > 0){
			flashTimer -= Time.deltaTime;
			if(flashTimer <= 0){
				mask.enabled = false;
				flash.enabled = false;
			}
		}

		// After a retreat advances phase, this flag is false for the new phase, so the boss flies
		// to the new start point even while retreating.
		if(!passedInitPoint[phase]){
			passedInitPoint[phase] = MoveToPoint(initPoint[phase]);
		} else if(!retreating){
			if(roamDirection == 0){
				Platformer2D plr = Platformer2D.list[0];
				Vector3 plrPos = plr.transform.position;

				Vector3 target = transform.position;
				target.x = moveInX;
				target.y = plrPos.y;
				// Each time the boss reaches moveInX with the player within moveInActiveDist,
				// moveInX alternates by moveInDist. The first shift goes toward the phase's start
				// point, and the next one goes back.
				if(transform.position.x == moveInX &&
				   Mathf.Abs(plrPos.x - target.x) < moveInActiveDist){
					movedIn = !movedIn;
					float sign = Mathf.Sign(initPoint[phase].position.x -
						transform.position.x);
					if(movedIn) moveInX += moveInDist * sign;
					else moveInX -= moveInDist * sign;
				}

				// A vertical speed reduced by matchSpeedFactor makes the boss track the player's
				// height more slowly than it moves sideways.
				MoveToPoint(target, matchSpeedFactor);

				// Phases 0 and 1 fire gun 0 whenever the cooldown allows. Phase 2 first charges
				// and then fires gun 1 after chargeDelay, hiding the charge sprite.
				if(plr.hp > 0){
					if(phase < 2) Shoot(0);
					else {
						if(chargeTimer <= 0) Charge();
						else {
							chargeTimer -= Time.deltaTime;
							if(chargeTimer <= 0){
								Shoot(1);
								rndrCharge.enabled = false;
							}
						}
					}
				}
				if(shootTimer > 0) shootTimer -= Time.deltaTime;

				// The roam timer pauses during a charge, so roaming never starts before a charged
				// shot has fired.
				if(chargeTimer <= 0) roamTimer += Time.deltaTime;
				if(roamTimer >= roamInterval){
					roamTimer = 0;
					roamDirection = Random.value < 0.5 ? 1 : -1;
					// A random direction is chosen, and the walk starts from the first or the last
					// point to match it.
					curPoint = roamDirection == 1 ? 0 : 
						roamPoints[phase].point.Length - 1;
					anims[0].enabled = false;
					anims[1].enabled = true;
				}
			}
			// Reaching the current point advances to the next one. At the end of the list, the
			// boss switches to hovering and anchors moveInX at its current x.
			if(roamDirection != 0 && 
				MoveToPoint(roamPoints[phase].point[curPoint])){
				if(((roamDirection > 0 && curPoint == 
				  roamPoints[phase].point.Length - 1) || 
				((roamDirection < 0 && curPoint == 0)))){
					roamDirection = 0;
					anims[0].enabled = true;
					anims[1].enabled = false;
					if(phase > 0) nextShot = nextShot == 1 ? 0 : 1;
					moveInX = transform.position.x;
					movedIn = false;
				} else {
					curPoint += roamDirection;
					float diff =
						roamPoints[phase].point[curPoint].position.x -
						transform.position.x;
					Vector3 s = transform.localScale;
					// A scale.x of 1 faces left and -1 faces right, which matches the barrel
					// direction chosen in Shoot.
					if(diff < 0){
						s.x = 1f;
					} else if(diff > 0){
						s.x = -1f;
					}
					transform.localScale = s;
				}
			}
		}
	}

	/// <summary>
	/// Works only during a retreat. It refills hp for the already advanced phase, restarts roaming
	/// forward from point 0 and turns the collider back on.
	/// </summary>
	public void Rally(){
		if(!retreating) return;
		retreating = false;
		hp = hpMax[phase];
		roamDirection = 1;
		curPoint = 0;
		roamTimer = 0;
		coll.enabled = true;
		foreach(PropAnim p in shieldBlinker) p.enabled = false;
	}

	/// <summary>
	/// Returns false during the cooldown. Several pellets are spread evenly over ±inaccuracy in
	/// dir.y, while a single pellet gets a random value in that range. With 3 pellets and
	/// inaccuracy 0.2, dir.y is -0.2, 0 and 0.2.
	/// </summary>
	public bool Shoot(int gun){
		if(shootTimer > 0) return false;
		Vector2 dir = transform.localScale.x < 0 ? Vector2.right : Vector2.left;
		int pelletCount = pellets[gun];
		for(int i=0; i<pelletCount; i++){
			if(pelletCount == 1){
				dir.y = (Random.value * 2 - 1) * inaccuracy[gun];
			} else {
				dir.y = ((float)i/(pelletCount-1)*2 - 1) * inaccuracy[gun];
			}
			int ind = Bullet.CreateBullet(dir, bulletLifetime[gun], bulletSpeed[gun], true);
			if(ind == -1) return false;
			Bullet.pool[ind].transform.position = barrel.position;
		}
		au[0].clip = auShoot[gun];
		au[0].Play();
		shootTimer = shootInterval[gun];
		return true;
	}

	/// <summary>
	/// Starts the charge that Update counts down. It does nothing while the shot cooldown is still
	/// running, so a charge cannot begin before the last shot has cooled down.
	/// </summary>
	public void Charge(){
		if(shootTimer > 0) return;
		chargeTimer = chargeDelay;
		rndrCharge.enabled = true;
		au[0].clip = auCharge;
		au[0].Play();
	}

	/// <summary>
	/// An effective hit shows the white flash mask, and the hp bar turns white for flashDur. An
	/// ineffective hit plays only the same sound at a lower pitch.
	/// </summary>
	public void Flash(bool effective = true){
		if(effective){
			mask.enabled = true;
			flash.enabled = true;
			flashTimer = flashDur;
			au[1].pitch = 1;
		} else {
			au[1].pitch = 0.75f;
		}
		au[1].Play();
	}

	private bool MoveToPoint(Transform point, float yFactor = 1){
		return MoveToPoint(point.position, yFactor);
	}

	/// <summary>
	/// With yFactor 1, the boss moves straight at flySpeed. Otherwise the vertical part of the step
	/// is capped at yFactor times the step. For flySpeed 7, dt 0.02 and yFactor 0.5, the step is
	/// 0.14 and the vertical part at most 0.07. The method returns true only on exact arrival.
	/// </summary>
	private bool MoveToPoint(Vector3 point, float yFactor = 1){
		if(yFactor == 1){
			transform.position = Vector3.MoveTowards(transform.position, 
				point, flySpeed * Time.deltaTime);
		} else {
			float reduce = flySpeed * Time.deltaTime;
			Vector3 del = Vector3.MoveTowards(Vector3.zero, point - transform.position, reduce);
			reduce *= yFactor;
			del.y = Mathf.Clamp(del.y, -reduce, reduce);
			transform.position += del;
		}
		return transform.position == point;
	}

	/// <summary>
	/// Restarts the frame-counted blink sequence, which ends with the shield held off.
	/// </summary>
	public void ShieldOff(){
		shieldBlinkTimer = 0;
		shieldNextState = false;
		au[2].Play();
	}
}
