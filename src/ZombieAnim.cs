/*
 * Chooses and plays the zombie's sprite animation from the state of its ZombieAI and
 * BodyDynamic2D, and handles the hit flash, surprise emote, facing and rising out of the ground.
 * Each Update picks a target phase by priority (dead, rising, moving, surprised, idle 2, idle),
 * resets the frame timer on any change, and advances the active phase's frames. It expects child 0
 * to hold the emote renderer and child 1 the flash renderer, plus a SpriteMask, capsule and
 * Rigidbody2D on the same object. The hurt phase ends by destroying the object. The rising phase
 * lowers the collider and keeps the rigidbody kinematic until the rise finishes.
 */
using UnityEngine;

public class ZombieAnim : MonoBehaviour
{
    public Sprite[] sprIdle;
    public const float speedIdle = 1.8f;
    public Sprite[] sprIdle2;
    public const float speedIdle2 = 10f;
    public Sprite[] sprWalk;
    public const float speedWalk = 10f;
    public Sprite[] sprHurt;
    public const float speedHurt = 10f;
    public Sprite[] sprRise;
    public const float speedRise = 7f;
    public const int hurtHoverFrame = 4, hurtLandedFrame = 8;
    public const float avgIdle2Interval = 8f, minIdle2Dur = .5f, maxIdle2Dur = 2f;
    public Sprite[] sprSurprise;
    public const float speedSurprise = 8f;

    public bool flipToFaceLeft = true;

    public int phase; // 0 = idle, 1 = walking, 2 = idle 2, 3 = surprised, 4 = hurt, 5 = coming out of the ground
    public static class Phase
    {
        public const int RUSHING = 5;
    }
    float timer;
    float idle2Timer, idle2Hold;
    float surpriseTimer;
    public const float flashDur = .1f;
    float flashTimer;
    public bool rising;

    SpriteRenderer rndr;
    BodyDynamic2D body;
    SpriteRenderer emote;
    ZombieAI ai;
    SpriteMask mask;
    SpriteRenderer flash;
    CapsuleCollider2D capsule;
    float capsuleInitY;
    Rigidbody2D rb2d;

    private void Awake()
    {
        rndr = GetComponent<SpriteRenderer>();
        body = GetComponent<BodyDynamic2D>();
        emote = transform.GetChild(0).GetComponent<SpriteRenderer>();
        ai = GetComponent<ZombieAI>();
        mask = GetComponent<SpriteMask>();
        flash = transform.GetChild(1).GetComponent<SpriteRenderer>();
        capsule = GetComponent<CapsuleCollider2D>();
        capsuleInitY = capsule.offset.y;
        rb2d = GetComponent<Rigidbody2D>();

        // minIdle2Dur also serves as a base here: 8 × (0.5 to 1.5) puts the next idle-2 between 4
        // and 12 s away.
        idle2Timer = avgIdle2Interval * (minIdle2Dur + Random.value);
	}

    // Start is called before the first frame update
    void Start()
    {
        // Shows the first rise frame before any Update runs. Spawners set rising between
        // Instantiate and Start.
        if (rising)
            rndr.sprite = sprRise[0];
	}

    // Update is called once per frame
    void Update()
    {
        if (Globals.paused)
            return;

        int targetPhase = phase;
        // The order sets priority: death overrides rising, which overrides movement, so a zombie
        // killed mid-rise goes straight to the hurt frames.
        if (ai.hp <= 0)
            targetPhase = 4;
        else if (rising)
            targetPhase = 5;
        else if (body.targetVelocity != 0)
            targetPhase = 1;
        else if (ai.surpriseTimer > 0)
            targetPhase = 3;
        else if (idle2Hold > 0 || phase == 2 && timer > 0f)
            targetPhase = 2;
        else
            targetPhase = 0;
        if (phase != targetPhase)
        {
            // Leaving the rise early, for example by dying, restores the collider offset and
            // physics that the rise loop would otherwise restore at its end.
            if (phase == 5)
            {
                Vector2 offset = capsule.offset;
                offset.y = capsuleInitY;
                capsule.offset = offset;
                rb2d.isKinematic = false;
            }
            phase = targetPhase;
            timer = 0;
            // Starting to walk cancels any pending idle-2 hold.
            if (phase == 1)
                idle2Hold = 0;
            else if (phase == 5)
                rb2d.isKinematic = true;
        }

        // While flashing, the mask follows the current sprite, so the overlay keeps the zombie's
        // outline as frames change.
        if (flashTimer > 0)
        {
            mask.sprite = rndr.sprite;
            flashTimer -= Time.deltaTime;
            if (flashTimer <= 0)
            {
                mask.enabled = false;
                flash.enabled = false;
            }
        }
        if (phase == 0)
        {
            // At speedIdle the timer advances 1.8 frames per second and wraps at the sprite count.
            timer = (timer + Time.deltaTime * speedIdle) % sprIdle.Length;
            rndr.sprite = sprIdle[(int)timer];

            idle2Timer -= Time.deltaTime;
            if (idle2Timer < 0f)
            {
                idle2Timer = avgIdle2Interval * (minIdle2Dur + Random.value);
                idle2Hold = Random.Range(minIdle2Dur, maxIdle2Dur);
            }
		}
        else if (phase == 1)
        {
            timer = (timer + Time.deltaTime * speedWalk) % sprWalk.Length;
            rndr.sprite = sprWalk[(int)timer];
		}
        else if (phase == 2)
        {
            // Idle 2 advances from frame 0 to frame 1 and holds there for idle2Hold seconds. Once
            // the hold goes negative, the timer runs back down, ending the phase when it reaches
            // 0.
            int t = Mathf.Clamp((int)timer, 0, sprIdle2.Length - 1);
			rndr.sprite = sprIdle2[t];
            if (idle2Hold < 0)
                timer -= Time.deltaTime * speedIdle2;
            else if (t < 1)
                timer += Time.deltaTime * speedIdle2;
            else
                idle2Hold -= Time.deltaTime;
		}
        else if (phase == 3)
        {
			rndr.sprite = sprIdle[0];
        }
        else if (phase == 4)
        {
            rndr.sprite = sprHurt[(int)timer];
            timer += Time.deltaTime * speedHurt;
            // While airborne, the hurt frames stop at frame 4 and continue only after landing.
            // From frame 8 the death push stops, and past the last frame the object is destroyed.
            if (!body.grounded)
                timer = Mathf.Min(timer, hurtHoverFrame);
            if (timer >= hurtLandedFrame)
            {
                body.targetVelocity = 0;
                if (timer >= sprHurt.Length)
                    Destroy(gameObject);
            }
        }
        else if (phase == 5)
        {
            rndr.sprite = sprRise[(int)timer];
            timer += Time.deltaTime * speedRise;
            Vector2 offset = capsule.offset;
            // The collider starts below its resting offset by its height plus one and rises
            // linearly to it. For example, with height 2 and 10 frames, it sits 1.5 units low at
            // timer 5.
            if (timer >= sprRise.Length)
            {
                offset.y = capsuleInitY;
                rising = false;
                rb2d.isKinematic = false;
            }
                
            else
				offset.y = capsuleInitY - (capsule.size.y + 1) * (1 - timer / sprRise.Length);
            capsule.offset = offset;
        }

        // The emote restarts from its first frame each time it appears and stays on its last
        // frame. It is hidden during a hit flash and after death.
        if (ai.surpriseTimer > 0f && flashTimer <= 0f && ai.hp > 0)
        {
            if (!emote.enabled)
                surpriseTimer = 0;
            emote.enabled = true;
            emote.sprite = sprSurprise[(int)surpriseTimer];
            surpriseTimer = Mathf.Min(surpriseTimer + Time.deltaTime * speedSurprise, sprSurprise.Length - 1);
        }
        else
            emote.enabled = false;

        // FaceTowards ignores zero velocity, so a standing zombie keeps its last facing.
        FaceTowards(System.Math.Sign(body.targetVelocity));
    }

    public void Flash()
    {
        mask.enabled = true;
        mask.sprite = rndr.sprite;
        flash.enabled = true;
        flashTimer = flashDur;
    }

    /// <summary>
    /// Sets scale x to +1 or -1, replacing any other x scale; flipToFaceLeft chooses which sign a
    /// positive direction maps to. Also writes the direction back to ZombieAI.lastDir. Zero input
    /// and dead zombies leave everything unchanged.
    /// </summary>
    public void FaceTowards(float towards)
    {
        if (towards == 0 || ai.hp <= 0)
            return;
        Vector3 scale = transform.localScale;
        if (flipToFaceLeft)
            scale.x = Mathf.Sign(towards);
        else
            scale.x = -Mathf.Sign(towards);
        transform.localScale = scale;
        ai.lastDir = towards;
    }
}
