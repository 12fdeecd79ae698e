/*
 * A destructible target that stays dormant until the boss is in phase 2 and not retreating.
 * Bullets lower hp and call Flash, which shows a brief white mask and plays au[0]. The first time
 * hp reaches zero, it takes one hp from the boss, spawns an explosion, switches to the destroyed
 * sprite, turns off animation and collision, and plays au[1]. Its audio pauses and resumes
 * together with the game.
 */
using UnityEngine;

public class BossBattery : MonoBehaviour {
	public BossDoctor boss;
	public GameObject explosionPrefab;
	public Sprite sprDestroyed;
	public int hp = 11;

	private bool running;
	private bool destroyed;

	public const float flashDur = 0.1f;
	private float flashTimer;

	private SpriteMask mask;
	private SpriteRenderer flash;

	private SpriteRenderer rndr;
	private PropAnim anim;
	private AudioSource[] au;
	private Collider2D coll;
	private bool isPaused;

	private void Start(){
		rndr = GetComponent<SpriteRenderer>();
		anim = GetComponent<PropAnim>();
		mask = GetComponent<SpriteMask>();
		flash = transform.Find("flash").GetComponent<SpriteRenderer>();
		au = GetComponents<AudioSource>();
		coll = GetComponent<Collider2D>();
	}

	private void Update(){
		// The pause state is cached, so Pause or UnPause runs only on the frame the game's pause
		// state changes.
		if(isPaused != Globals.paused){
			isPaused = Globals.paused;
			if(isPaused){
				foreach(AudioSource a in au) a.Pause();
			} else {
				foreach(AudioSource a in au) a.UnPause();
			}
		}
		if(Globals.paused) return;

		// running latches: after the battery first wakes, later boss retreats no longer stop it.
		if(!running){
			if(boss.phase == 2 && !boss.retreating){
				anim.enabled = true;
				running = true;
			} else return;
		}

		if(flashTimer > 0){
			flashTimer -= Time.deltaTime;
			if(flashTimer <= 0){
				mask.enabled = false;
				flash.enabled = false;
			}
		}

		// destroyed keeps the boss damage and explosion to one time, even though hp can keep
		// dropping until the collider is off.
		if(!destroyed && hp <= 0){
			destroyed = true;
			boss.hp = Mathf.Max(0, boss.hp - 1);
			boss.Flash();
			Instantiate(explosionPrefab, transform.position, Quaternion.identity);
			rndr.sprite = sprDestroyed;
			anim.enabled = false;
			coll.enabled = false;
			au[1].Play();
		}
	}

	public void Flash(){
		mask.enabled = true;
		flash.enabled = true;
		flashTimer = flashDur;
		au[0].Play();
	}
}
