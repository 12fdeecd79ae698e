/*
 * Player controller built on Body2D. Each unpaused frame it turns keyboard and mobile input into
 * targetVelocity and jumps, or counts down stun and catch timers instead. It applies contact
 * damage from the enemies layer and forces a KO below the camera's lower limit. It also starts the
 * fade and load of the next scene past the right limit, reloads the scene some time after a KO,
 * and flips the sprite to face the motion. The static list lets other scripts find live players.
 * The static lastHp carries health across one next-level load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Platformer2D : Body2D {
	/// <summary>
	/// Entries are added in Start and removed in OnDestroy.
	/// </summary>
	public static List<Platformer2D> list=new List<Platformer2D>();
	public const float deadzone=0.3f;
	public float runSpeed = 5;
	public float jumpTakeOffSpeed = 8;
	bool jumping;
	public bool faceDirection = true;
	public bool flipToFaceLeft=true;
	public float stunDelay = 0.6f;
	public float invincibleDur = 2.6f;
	public Vector2 hitPush= new Vector2(4,3);
	public const float fallDamageDist=10;
	float yGroundLast;
	public float stunned=0;
	public float invincible=0;
	public LayerMask enemies;
	CapsuleCollider2D capsule;
	Vector2 collOffset;
	float collRadius;
	public const int hpMax=5;
	public int hp=hpMax;
	/// <summary>
	/// Start reads lastHp and then resets it to hpMax. Only the right-edge exit stores a value, so
	/// any other load starts at full health.
	/// </summary>
	public static int lastHp = hpMax;
	public float noMoveTimer=0;	//Caught
	public float flyback;	//Bunny punch
	public bool petting=false;
	public NPCSpeakPrompt promptCatch;
	
	bool gotCutscene;
	float xCutscene;
	bool noShootCutscene;
	
	public const float KOTransitionDelay=2.5f;
	public float KOTransitionTimer=0;
	PlayerAnim anim;
	Shooter shooter;
	
	AudioSource au;
	public AudioClip auHealth, auHurt, auKO;
	bool isPaused;
	
	protected override void Start() {
		base.Start();
		anim=GetComponent<PlayerAnim>();
		shooter=GetComponent<Shooter>();
		au=GetComponents<AudioSource>()[0];
		capsule=GetComponent<CapsuleCollider2D>();
		// Centre and radius of the capsule's bottom circle. Example: size (1,2) gives offset
		// (0,-0.5) and radius 0.5.
		collOffset=new Vector2(0,-(capsule.size.y-capsule.size.x)*0.5f);
		collRadius=capsule.size.x*0.5f;
		
		if(Globals.lastCheckPoint>=0 && Globals.lastCheckPoint<Globals.me.checkPoints.Length){
			transform.position=Globals.me.checkPoints[Globals.lastCheckPoint].position;
			invincible=invincibleDur;
			}
		yGroundLast=transform.position.y;
		hp=lastHp;
		lastHp=hpMax;
		list.Add(this);
		}
	protected override void OnDestroy() {
		base.OnDestroy();
		list.Remove(this);
		}
	float transitionToNext=0;
	public const float transitionToNextDelay=0.2f;
	void Update() {
		// Keeps this AudioSource in step with the global pause flag, changing it only on a
		// transition.
		if(isPaused != Globals.paused) {
			isPaused=Globals.paused;
			if(isPaused)au.Pause();
			else au.UnPause();
			}
		if(Globals.paused)return;
		// During a cutscene the player is pinned to the x it had on entry, unless ScenarioHC
		// drives it, in which case that x follows along.
		bool isCutscene=Globals.me.cutsceneCanvas.activeSelf || Transitions.inProgress>0;
		if(isCutscene){
			// Marks that a shoot press held through the cutscene is swallowed until it is
			// released.
			noShootCutscene=true;
			if(!gotCutscene){
				gotCutscene=true;
				xCutscene=transform.position.x;
				}
			if(!ScenarioHC.PlayerManipulation){
				Vector3 v=transform.position;
				v.x=xCutscene;
				transform.position=v;
				targetVelocity=0;
				}
			else {
				targetVelocity=ScenarioHC.PlayerManipulationDir*runSpeed;
				xCutscene=transform.position.x;
				}
			}
		else gotCutscene=false;
		Vector2 move=Vector2.zero;
		float jump=0;
		gravityModifier=1;
		if(hp>0){
			if(stunned<=0 && noMoveTimer<=0 && !isCutscene){
				bool shot=false;
				bool shootPress=Input.GetButton("Jump") || ControlsMobile.buttonPress[1];
				// While a catch prompt is set, shoot presses are swallowed. The prompt is cleared
				// on the first frame the button is up.
				if(promptCatch!=null) {
					if(shootPress)shootPress=false;
					else promptCatch=null;
					}
				else if(noShootCutscene){
					if(shootPress)shootPress=false;
					else noShootCutscene=false;
					}
				// A successful shot leaves move and jump at zero for this frame, so the player
				// stops.
				if(shooter.gun>0 && shootPress)shot=shooter.Shoot();
				if(!shot){
					move.x=Mathf.Clamp(Input.GetAxis("Horizontal") + ControlsMobile.xAxis,-1,1);
					jump=Input.GetAxisRaw("Vertical");
					if(ControlsMobile.buttonPress[0])jump=1;
					}
				// Within 2 units of the right limit, running right is forced.
				if(transform.position.x>CamFollow.me.lumitUR.position.x-2)move.x=1;
				bool wantsToJump=jump>deadzone;
				if (wantsToJump && grounded) {
					velocity.y= jumpTakeOffSpeed;
					groundNormal=Vector2.up;
					anim.ShootAnim(false);
					}
				else if (!wantsToJump && jumping && velocity.y>0)velocity.y*=0.5f;
				jumping=wantsToJump;
				targetVelocity=move.x*runSpeed;
				}
			else {
				if(stunned>0)stunned-=Time.deltaTime;
				if(noMoveTimer>0){
					noMoveTimer-=Time.deltaTime;
					// When the petting timer ends, health is restored to full with a sound and a
					// particle burst.
					if(noMoveTimer<=0 && petting){
						petting=false;
						au.Stop();
						au.clip=auHealth;
						au.Play();
						hp=hpMax;
						HeartsParticles.Burst(transform.position);
						}
					// flyback is signed by the current facing. Gravity is cut while it or petting
					// is active, so the body hovers.
					targetVelocity=flyback*transform.localScale.x;
					if(flyback!=0 || petting){
						gravityModifier=0;
						velocity.y=0;
						groundNormal=Vector2.up;
						}
					}
				}
			if(invincible>0)invincible-=Time.deltaTime;
			else if(!petting){
				// The overlap circle matches the capsule's bottom cap.
				Collider2D col=Physics2D.OverlapCircle((Vector2)transform.position+collOffset,collRadius,enemies);
				if(col!=null){
					bool hit=true;
					ZombieAI z=col.gameObject.GetComponent<ZombieAI>();
					// The else binds to the inner if, so a ZombieAI with hp of 0 or less does no
					// harm. Any other collider on the enemies layer still hits.
					if(z)if(z.hp>0)z.NoticeMe(this);
					else hit=false;
					if(hit){
						hp--;
						float dir=1;
						// The push is away from the enemy's side.
						if(col.transform.position.x>transform.position.x)dir=-1;
						targetVelocity=hitPush.x*dir;
						GotHit();
						}
					}
				}
			if(transform.position.y<CamFollow.me.lumitDL.position.y){
				hp=0;
				targetVelocity=0;
				GotHit();
				}
			if(transform.position.x>CamFollow.me.lumitUR.position.x){
				targetVelocity=0;
				if(Transitions.inProgress==0){
					// The first frame starts the fade and seeds 0.1. Time then accumulates only on
					// frames where Transitions.inProgress is 0. The next scene loads once the
					// total passes 0.2, or nothing loads if no next scene exists.
					if(transitionToNext<=0){
						Transitions.StartFade(Transitions.Type.FADEOUT,Transitions.Variant.DIR_RIGHT);
						transitionToNext=0.1f;
						}
					else {
						transitionToNext+=Time.deltaTime;
						if(transitionToNext>transitionToNextDelay){
							Globals.lastCheckPoint=-1;
							lastHp=hp;
							int iNext=SceneManager.GetActiveScene().buildIndex+1;
							if(iNext<SceneManager.sceneCountInBuildSettings)SceneManager.LoadScene(iNext);
							}
						}
					}
				}
			}
		else {
			if(stunned>0)stunned-=Time.deltaTime;
			else {
				targetVelocity=0;
				}
			noMoveTimer=0;
			// After a KO: wait 2.5 s, start a downward fade, then reload the same scene once the
			// fade is done.
			if(KOTransitionTimer<KOTransitionDelay){
				KOTransitionTimer+=Time.deltaTime;
				if(KOTransitionTimer>=KOTransitionDelay)Transitions.StartFade(Transitions.Type.FADEOUT,Transitions.Variant.DIR_DOWN);
				}
			else if (Transitions.inProgress == 0) {
				Transitions.pendingFadeIn= Transitions.Variant.DIR_UP;
				SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
				}
			}
		if(faceDirection) {
			int face=0;
			// Facing follows targetVelocity beyond shellRadius. It is inverted while stunned, KO'd
			// or with gravity off, so the sprite faces against that motion.
			if (targetVelocity > shellRadius)face=1;
			if (targetVelocity < -shellRadius)face= -1;
			if(stunned>0 || hp<=0 || gravityModifier==0)face=-face;
			if(face!=0){
				Vector3 ls=transform.localScale;
				if(flipToFaceLeft)ls.x=face;
				else ls.x=-face;
				transform.localScale=ls;
				}
			}
		}
	
	/// <summary>
	/// Restarts the stun and invincibility timers and launches upward. It plays the KO clip instead
	/// of the hurt clip and fades out the music once hp is 0 or less.
	/// </summary>
	public void GotHit() {
		stunned=stunDelay;
		invincible=invincibleDur;
		velocity.y=hitPush.y;
		groundNormal=Vector2.up;
		jumping=false;
		yGroundLast=transform.position.y;
		anim.Flash();
		au.clip=hp>0? auHurt:auKO;
		au.Play();
		if(hp<=0)Music.FadeToClip(null);
		}
	public void GroundTouched() {
		yGroundLast=transform.position.y;
		}
	}
