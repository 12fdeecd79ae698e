/*
 * Chooses a sprite animation state each frame from Platformer2D and Shooter and advances a frame
 * timer for it. Most state arrays are indexed by shooter.gun, so each needs one SpriteAnim per gun
 * value. Flash() overlays a masked flash on the current sprite for flashDur seconds. ShootAnim()
 * starts or cancels the one-shot shooting state.
 */
using UnityEngine;

public class PlayerAnim : MonoBehaviour {
	[System.Serializable] public class SpriteAnim {
		public Sprite[] sprite;
		}

	public float thresJump = 0.5f;
	public float blinkPeriod = 0.3f, blinkDutyCycle=0.5f;
	public float flashDur=0.2f;
	public SpriteAnim[] sprIdle;
	public float speedIdle;
	public SpriteAnim[] sprWalk;
	public float speedWalk;
	public SpriteAnim[] sprJump;
	public float speedJumpMin;
	public float speedJumpMax;
	public SpriteAnim[] sprHurt;
	public float speedHurt;
	public SpriteAnim[] sprShoot;
	public float speedShoot;
	public Sprite[] sprPet;
	public float speedPet;
	float flashTimer;
	
	int phase;
	float timer;
	bool shooting;
	SpriteRenderer rndr;
	Platformer2D platformer;
	Shooter shooter;
	SpriteMask mask;
	SpriteRenderer flash;
	void Awake() {
		rndr = GetComponent<SpriteRenderer>();
		platformer = GetComponent<Platformer2D>();
		shooter = GetComponent<Shooter>();
		mask = GetComponent<SpriteMask>();
		flash = transform.GetChild(0).GetComponent<SpriteRenderer>();
		}
	void Update() {
		if(Globals.paused)return;
		int phaseC=phase;
		// Priority order: stunned, KO, petting, shooting, airborne, moving, idle.
		if(platformer.stunned>0)phaseC=3;
		else if(platformer.hp<=0)phaseC=4;
		else if(platformer.petting)phaseC=6;
		else if(shooting)phaseC=5;
		else if(!platformer.grounded)phaseC=2;
		else if(platformer.targetVelocity!=0)phaseC=1;
		else phaseC=0;
		if(phase!=phaseC) {
			phase=phaseC;
			// Each new state starts from its first frame, and leaving the shooting state cancels
			// it.
			timer=0;
			if(phase!=5)shooting=false;
			}
		
		// Example: period 0.3 and duty 0.5 show the sprite for the first 0.15 s of every 0.3 s.
		if(platformer.invincible>0 && phase!=3 && phase!=4 && phase!=6)
			rndr.enabled=Time.time%blinkPeriod<blinkDutyCycle*blinkPeriod;
		else rndr.enabled=true;
		
		if(flashTimer>0){
			// The mask copies the sprite each frame, so the flash keeps the shape of the current
			// frame.
			mask.sprite=rndr.sprite;
			flashTimer-=Time.deltaTime;
			if(flashTimer<=0){
				mask.enabled=false;
				flash.enabled=false;
				}
			}
		if(phase==0) {
			timer=(timer+Time.deltaTime*speedIdle)%sprIdle[shooter.gun].sprite.Length;
			rndr.sprite=sprIdle[shooter.gun].sprite[(int)timer];
			}
		else if(phase==1) {
			timer=(timer+Time.deltaTime*speedWalk)%sprWalk[shooter.gun].sprite.Length;
			rndr.sprite=sprWalk[shooter.gun].sprite[(int)timer];
			}
		else if(phase==2) {
			float speed=0;
			if(platformer.velocity.y>0) {
				// Frames 0–1 play while rising and frames 2–3 while falling. The timer wraps at 2.
				rndr.sprite=sprJump[shooter.gun].sprite[(int)timer];
				// Mathf.Lerp clamps its t. With thresJump 0.5 and take-off 8, speed is 0 at 4, 1
				// at 4.5, and clamped above that.
				speed=(platformer.velocity.y-thresJump*platformer.jumpTakeOffSpeed)/(1-thresJump);
				}
			else {
				rndr.sprite=sprJump[shooter.gun].sprite[2+(int)timer];
				speed=(-platformer.velocity.y-thresJump*platformer.maxFallVelocity)/(1-thresJump);
				}
			float freq=Mathf.Lerp(speedJumpMin,speedJumpMax,speed);
			timer=(timer+Time.deltaTime*freq)%2;
			}
		else if(phase==3)rndr.sprite=sprHurt[shooter.gun].sprite[0];
		else if(phase==4) {
			if(!platformer.grounded)rndr.sprite=sprHurt[shooter.gun].sprite[0];
			else rndr.sprite=sprHurt[0].sprite[1+(int)timer];
			timer=(timer+Time.deltaTime*speedHurt)%2;
			}
		else if(phase==5) {
			timer+=Time.deltaTime*speedShoot;
			// The shooting animation plays once. When it ends, the next frame picks another state.
			if(timer>=sprShoot[shooter.gun].sprite.Length)shooting=false;
			else rndr.sprite=sprShoot[shooter.gun].sprite[(int)timer];
			}
		else if(phase==6) {
			timer=(timer+Time.deltaTime*speedPet)%sprPet.Length;
			rndr.sprite=sprPet[(int)timer];
			}
		}
	public void Flash() {
		mask.enabled=true;
		mask.sprite=rndr.sprite;
		flash.enabled=true;
		flashTimer=flashDur;
		}
	public void ShootAnim(bool enable=true){
		shooting=enable;
		timer=0;
		}
	}
