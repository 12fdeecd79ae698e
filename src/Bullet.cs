/*
 * A fixed pool of projectiles shared by the player and enemies. InitPool creates every bullet
 * inactive; CreateBullet then hands out slots in round-robin order, reusing the oldest slot even
 * if its bullet is still flying. Each frame a live bullet animates, checks the line to its next
 * position, and resolves the first thing struck: terrain, the player for enemy bullets, or a
 * zombie, the boss or a battery for the rest. After a hit it either disappears at once or plays
 * its hit animation before deactivating.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
	public const int poolMax = 128;
	public static Bullet[] pool = new Bullet[poolMax];
	public static int poolCurrent = 0;

	private float timer;
	private bool hit;
	private float lifetime;
	private Vector2 velocity;
	public const float flySpeed = 12;
	public Platformer2D owner;
	public bool isEnemy;
	public const int terrainLayer = 8;
	/// <summary>
	/// A one-element buffer shared by all bullets, so only the first hit along each step is
	/// handled.
	/// </summary>
	public static RaycastHit2D[] rHit = new RaycastHit2D[1];

	private SpriteRenderer rndr;

	private void Awake(){
		rndr = GetComponent<SpriteRenderer>();
	}

	public void Init(Vector2 dir, float life, float speed = flySpeed){
		timer = 0;
		rndr.sprite = null;
		hit = false;
		lifetime = life;
		velocity = dir * speed;
	}

	private void Update(){
		if(Globals.paused) return;

		// While the hit animation plays, the bullet stops moving and counts no further hits.
		if(hit){
			if(isEnemy){
				rndr.sprite = Globals.me.sprBulletEnemyHit[(int)timer];
				timer += Time.deltaTime * Globals.me.speedBulletEnemyHit;
				if(timer >= Globals.me.sprBulletEnemyHit.Length)
					gameObject.SetActive(false);
			} else {
				rndr.sprite = Globals.me.sprBulletHit[(int)timer];
				timer += Time.deltaTime * Globals.me.speedBulletHit;
				if(timer >= Globals.me.sprBulletHit.Length)
					gameObject.SetActive(false);
			}
			return;
		}

		lifetime -= Time.deltaTime;
		if(lifetime < 0f){
			gameObject.SetActive(false);
			return;
		}

		if(isEnemy){
			rndr.sprite = Globals.me.sprBulletEnemy[(int)timer];
			// The modulo loops the flight animation over its frame count.
			timer = (timer + Time.deltaTime * Globals.me.speedBulletEnemy) %
				Globals.me.sprBulletEnemy.Length;
		} else {
			rndr.sprite = Globals.me.sprBulletNormal[(int)timer];
			timer = (timer + Time.deltaTime * Globals.me.speedBulletNormal) %
				Globals.me.sprBulletNormal.Length;
		}

		Vector3 nextPos = transform.position + (Vector3)velocity * Time.deltaTime;
		LayerMask mask = Globals.me.bulletTargets;
		if(isEnemy) mask = Globals.me.bulletEnemyTargets;
		// The linecast covers the full step, so a fast bullet cannot pass through a thin collider
		// between frames.
		if(Physics2D.LinecastNonAlloc(transform.position, nextPos, rHit, mask) > 0){
			timer = 0;
			if(rHit[0].transform.gameObject.layer == terrainLayer){
				hit = true;
			} else if(isEnemy){
				Platformer2D plt = rHit[0].transform.GetComponent<Platformer2D>();
				// The player takes damage only when alive, not invincible and not stunned, and is
				// pushed in the bullet's horizontal direction. In every case hit is set, so a
				// blocked bullet still bursts.
				if(plt && plt.hp > 0 && plt.invincible <= 0 && plt.stunned <= 0){
					plt.hp--;
					float push = 1;
					if(velocity.x < 0) push = -1;
					plt.targetVelocity = plt.hitPush.x * push;
					plt.GotHit();
					gameObject.SetActive(false);
				}
				hit = true;
			} else {
				ZombieAI zai = rHit[0].transform.GetComponent<ZombieAI>();
				if(zai){
					zai.hp--;
					zai.lastPush = velocity.x;
					if(owner){
						// Bullets with an owner make the zombie target that owner.
						zai.NoticeMe(owner, true);
					}
					zai.GotHit();
					gameObject.SetActive(false);
				} else {
					BossDoctor boss = rHit[0].transform.GetComponent<BossDoctor>();
					if(boss){
						// The boss loses hp only in phases 0 and 1. In phase 2, bullets burst on
						// it and only play the weaker flash sound.
						if(boss.phase < 2){
							boss.hp = Mathf.Max(0, boss.hp - 1);
							boss.Flash();
							gameObject.SetActive(false);
						} else {
							hit = true;
							boss.Flash(false);
						}
					} else {
						BossBattery bat = rHit[0].transform.GetComponent<BossBattery>();
						if(bat){
							bat.hp--;
							bat.Flash();
							gameObject.SetActive(false);
						} else hit = true;
					}
				}

			}
		}

		transform.position = nextPos;
	}

	/// <summary>
	/// Reuses slot poolCurrent without checking whether it is free, and returns that slot's index.
	/// At 127 it returns 127 and wraps poolCurrent to 0; otherwise it returns the old value and
	/// moves on by one.
	/// </summary>
	public static int CreateBullet(Vector2 dir, float life, float speed = flySpeed, bool enemy = false){
		pool[poolCurrent].gameObject.SetActive(true);
		pool[poolCurrent].Init(dir, life, speed);
		pool[poolCurrent].isEnemy = enemy;
		if(poolCurrent == poolMax - 1){
			poolCurrent = 0;
			return poolMax-1;
		}
		poolCurrent++;
		return poolCurrent-1;
	}

	/// <summary>
	/// Needs Globals.me.bulletPrefab and has to run before any CreateBullet call, because pool
	/// slots start out empty.
	/// </summary>
	public static void InitPool(){
		poolCurrent = 0;
		for(int i=0; i<poolMax; i++){
			GameObject go = Instantiate(Globals.me.bulletPrefab);
			pool[i] = go.GetComponent<Bullet>();
			go.SetActive(false);
		}
	}
}
