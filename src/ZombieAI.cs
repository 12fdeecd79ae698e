/*
 * Drives a zombie enemy's senses, movement and voice each frame, working with ZombieAnim and
 * BodyDynamic2D on the same object. Update first mirrors the global pause onto every AudioSource.
 * It then handles death, kills from long falls or leaving the level, target search over
 * Platformer2D.list, chasing or idle turning, and timed moans. Movement is expressed only by
 * writing body.targetVelocity. Facing goes through anim.FaceTowards, which writes back lastDir.
 * NoticeMe lets spawners hand over a target directly, and GotHit plays the hit flash and sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieAI : MonoBehaviour
{
    public const float runSpeed = 2f,
    fallDamageDist = 8f; // units
    private float yGroundLast;

    Platformer2D target;
    public static Vector2 visualRange = new Vector2(8, 5), maxMoanDist = new Vector2(10f, 7f);
    float lastSeen, blindPersist;
    public float lastDir;
    float turnTimer;
    public const float turnDelay = 1f, minBlindPersist = 2f, maxBlindPersist = 4f;
    public bool blind;
    public const int terrainMask = 1 << 8;
    RaycastHit2D[] hits = new RaycastHit2D[1];
    float justTurned;
    public const float justTurnedDelay = .7f;
    float flipTimer;
    public bool noFlipping;
    public const float flipDelayMin = 5f, flipDelayMax = 10f;

    public const float maxSightAngle = 1.5f; // tan 56 deg
    public float surpriseTimer;
    public const float awareInterval = 2f, surpriseDelay = 1f;

    public const int hpMax = 3;
    public int hp;

    bool dead;
    public float lastPush;
    public const int deadPushPerHP = 1;
    public AudioClip[] auMoan;
    public AudioClip[] auDie;
	public float moanVol = .85f;
    public const float minVoicePitch = .85f;
    public const float moanIntervalMin = 8f, moanIntervalMax = 12f, moanAngryFactor = 3f;
    float moanTimer;

    public AudioClip auDig;
    public const float risingMoanDelay = .6f;

    BodyDynamic2D body;
    ZombieAnim anim;
    AudioSource[] au;
	bool isPaused;

	void Awake()
    {
        body = GetComponent<BodyDynamic2D>();
        anim = GetComponent<ZombieAnim>();
        au = GetComponents<AudioSource>();

        // blindPersist, picked once per zombie between 2 and 4 s, is how long a target stays
        // tracked after it was last seen.
        blindPersist = Random.Range(minBlindPersist, maxBlindPersist);
        flipTimer = Random.Range(flipDelayMin, flipDelayMax);
        lastDir = Random.value < .5f ? 1 : -1;
        hp = hpMax;
        // Multiplying by Random.value spreads the first moan anywhere from 0 to 12 s, so zombies
        // created together start moaning at different times.
        moanTimer = Random.Range(moanIntervalMin, moanIntervalMax) * Random.value;
	}

    void Start()
    {
        // au is indexed by position: slot 0 for moans and death cries, 1 for the surprise sound, 2
        // for the hit sound, and 3 for the sound played here when spawned rising. At least four
        // AudioSources are needed.
        if (anim.rising)
            au[3].Play();
        anim.FaceTowards(lastDir);
        yGroundLast = transform.position.y;
	}

	void Update()
    {
		// Pausing or resuming only on the frame the global flag changes lets clips continue from
		// where they stopped.
		if (isPaused != Globals.paused)
		{
			isPaused = Globals.paused;
			if (isPaused)
				foreach (AudioSource source in au)
					source.Pause();
			else
				foreach (AudioSource source in au)
					source.UnPause();
		}

		if (Globals.paused)
			return;

		if (hp <= 0)
        {
            // The dead flag makes this block run once. Every later frame just returns, leaving
            // ZombieAnim to play the hurt frames and destroy the object.
            if (!dead)
            {
                dead = true;
                // Overkill becomes a push speed in the direction of lastPush. For example, hp -2
                // with a positive lastPush gives targetVelocity 2. The fall kills below set
                // lastPush to 0, so the body stays put.
                body.targetVelocity = System.Math.Sign(lastPush) * Mathf.Abs(hp);
                gameObject.layer = 13; // dead zombie layer
                anim.rising = false;
                au[0].Stop();
                au[0].volume = 1f;
                au[0].pitch = Random.Range(minVoicePitch, 1f);
                au[0].clip = auDie[Random.Range(0, auDie.Length)];
                au[0].Play();
            }
            return;
        }

        // yGroundLast only updates while grounded, so it holds the height the fall started from.
        if (body.grounded)
        {
            // For example, a zombie last grounded at y 10 that lands at y 1 has dropped 9 units,
            // more than 8, so it dies.
            if (yGroundLast - transform.position.y > fallDamageDist)
            {
                hp = 0;
                lastPush = 0;
                GotHit();
            }
            yGroundLast = transform.position.y;
        }

        // Dropping below the camera's lower limit transform kills the zombie the same way a long
        // fall does.
        if (transform.position.y < CamFollow.me.lumitDL.position.y)
        {
            hp = 0;
            lastPush = 0;
            GotHit();
        }

        if (!anim.rising)
        {
            List<Platformer2D> all = Platformer2D.list;
            int len = all.Count;
            if (!blind)
            {
                for (int i = 0; i < len; i++)
                {
                    Platformer2D plat = all[i];
                    Transform t = plat.transform;
                    // Once a target is chosen, another player is only considered if its squared
                    // distance is at most 0.8 of the current target's, about 89% of the distance.
                    // Near-ties keep the current target.
                    if (target && target != plat)
                    {
                        float tSqrMag = (target.transform.position - transform.position).sqrMagnitude;
                        if ((t.position - transform.position).sqrMagnitude > tSqrMag * .8f) // A little extra room if you're playing fairly
                            continue;
                    }
                    // The current target is rechecked by range and line of sight alone. A new one
                    // must also be inside the facing cone, and cannot be picked up during the
                    // justTurned window after an idle flip.
                    if (target == plat || justTurned <= 0f && inSight(t.position))
                    {
                        // visualRange holds half-extents, so a candidate must be within 8 units
                        // horizontally and 5 vertically.
                        if (Mathf.Abs(t.position.x - transform.position.x) > visualRange.x)
                            continue;
                        if (Mathf.Abs(t.position.y - transform.position.y) > visualRange.y)
                            continue;
                        // Any terrain (layer 8) hit on the line between the two positions blocks
                        // sight.
                        if (Physics2D.LinecastNonAlloc(transform.position, t.position, hits, terrainMask) > 0)
                            continue;
                        // Only a first sighting starts the surprise pause and sound; switching
                        // between players does not.
                        if (!target)
                        {
                            surpriseTimer = surpriseDelay;
                            au[1].Stop();
                            au[1].Play();
                        }
                        target = plat;
                        lastSeen = 0;
                    }
                }
            }
            if (target)
            {
                lastSeen += Time.deltaTime;
                // lastSeen resets on every successful sighting, so the target is dropped only
                // after blindPersist seconds without one.
                if (lastSeen > blindPersist)
                    target = null;
                else
                {
                    // Direction is re-aimed when standing, when lastDir is 0, or once turnTimer
                    // passes 1 s. While running, the zombie keeps its old direction for up to that
                    // second, even after passing the target.
                    if (body.targetVelocity == 0 || turnTimer > turnDelay || lastDir == 0)
                    {
                        if (target.transform.position.x > transform.position.x)
                            lastDir = 1;
                        else
                            lastDir = -1;
                        anim.FaceTowards(lastDir);
                        turnTimer = 0;
                    }
                    else
                    {
                        turnTimer += Time.deltaTime;
                    }
                    // The zombie stays still during the surprise pause and starts running at 2
                    // units per second once it ends.
                    if (surpriseTimer <= 0)
                        body.targetVelocity = lastDir * runSpeed;
                }
            }
            else
            {
                turnTimer = 0;
                body.targetVelocity = 0;
                // Idle flipping only counts down in ZombieAnim's plain idle phase 0, so idle-2 and
                // surprise pause it.
                if (anim.phase == 0 && !noFlipping)
                {
                    flipTimer -= Time.deltaTime;
                    if (flipTimer < 0)
                    {
                        lastDir = -lastDir;
                        anim.FaceTowards(lastDir);
                        // justTurned then blocks new sightings for 0.7 s after the flip.
                        justTurned = justTurnedDelay;
                        flipTimer = Random.Range(flipDelayMin, flipDelayMax);
                    }
                }
            }
        }

        Vector3 camPos = Globals.me.cam.transform.position;
        // Moans are only timed while the camera is within 10 by 7 units. With a target the timer
        // drains three times faster, so a 9 s wait lasts 3 s.
        if (Mathf.Abs(camPos.x - transform.position.x) < maxMoanDist.x && Mathf.Abs(camPos.y - transform.position.y) < maxMoanDist.y)
        {
            if (moanTimer > 0)
                moanTimer -= Time.deltaTime * (target != null ? moanAngryFactor : 1f);
            else
                Moan();
        }

        if (justTurned > 0)
            justTurned -= Time.deltaTime;
        if (surpriseTimer > 0)
            surpriseTimer -= Time.deltaTime;
	}

	/// <summary>
	/// Reuses voice slot 0 at moanVol with a random pitch from 0.85 to 1, then schedules the next
	/// moan 8 to 12 s later.
	/// </summary>
	public void Moan()
    {
        au[0].Stop();
        au[0].volume = moanVol;
        au[0].pitch = Random.Range(minVoicePitch, 1f);
        au[0].clip = auMoan[Random.Range(0, auMoan.Length)];
        au[0].Play();
        moanTimer = Random.Range(moanIntervalMin, moanIntervalMax);
    }

    public bool inSight(Vector2 pos)
    {
        // The point must be on the side lastDir faces. Mathf.Sign gives 1 for zero, so a point
        // straight above counts as the right-hand side.
        if (Mathf.Sign(pos.x - transform.position.x) != lastDir)
            return false;
        // The slope test keeps a cone around the horizontal. For example, dx 4 and dy 5 give 1.25
        // and are seen, while dy 7 gives 1.75 and is not. With dx 0 the result is infinity or NaN,
        // which never passes.
        return Mathf.Abs((pos.y - transform.position.y) / (pos.x - transform.position.x)) < maxSightAngle;
    }

    public void NoticeMe(Platformer2D platformer, bool noSurprise = false, bool shortSpan = false)
    {
        // Returns early if a target is already set or the zombie is dead, so a spawner cannot
        // replace an ongoing chase.
        if (target || hp <= 0)
            return;
        if (noSurprise)
            surpriseTimer = 0;
        else
        {
            surpriseTimer = surpriseDelay;
            au[1].Stop();
            au[1].Play();
        }
        target = platformer;
        // shortSpan leaves only awareInterval, 2 s, before the target is dropped unless it is
        // actually seen. For example, with blindPersist 3, lastSeen starts at 1.
        if (shortSpan)
            lastSeen = blindPersist - awareInterval;
        else
            lastSeen = 0;
        // Zeroing targetVelocity makes the next Update re-aim toward the target without waiting
        // for turnTimer.
        body.targetVelocity = 0;
        lastDir = target.transform.position.x > transform.position.x ? 1 : -1;
        anim.FaceTowards(lastDir);
    }

    public void GotHit()
    {
        anim.Flash();
        au[2].Play();
    }

}
