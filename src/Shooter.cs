/*
 * Fires the player's current gun. Per-gun settings sit in parallel arrays indexed by gun - 1, and
 * Shoot spawns pellets from the Bullet pool, then sets the cooldown and the Platformer2D's no-move
 * and flyback values. Update counts the cooldown down, pauses gun audio along with the game, and
 * once more than one gun is unlocked, swaps between guns 1 and 2. Switching and shooting share
 * shootTimer, so a switch waits out the cooldown and then blocks firing for switchDelay.
 */
using UnityEngine;

public class Shooter : MonoBehaviour
{
    public int gun; // 0 = none, 1 = regular, 2 = full auto
    /// <summary>
    /// Static, so the best gun reached carries over to later Shooter instances; Awake raises gun to
    /// it and it to gun.
    /// </summary>
    public static int unlockedGuns = 0;

    public float[] shootInterval;
    public float[] noMoveInterval;
    float shootTimer;

    public Vector2[] shotOrigin;
    public float[] inaccuracy;
    public int[] pellets;
    public float[] flyback;
    public float[] bulletLifetime;

    bool pendingGunChange;
    public const float switchDelay = 0.25f;

    bool softButtonPressed;

    Platformer2D platformer;
    PlayerAnim anim;
    AudioSource au;
    public AudioClip[] auShoot;
    public AudioClip auSwitch;

    bool isPaused;

    void Awake()
    {
        gun = Mathf.Max(gun, unlockedGuns);
        unlockedGuns = gun;
        platformer = GetComponent<Platformer2D>();
        anim = GetComponent<PlayerAnim>();
        // The object needs at least two AudioSources; the second plays gun sounds.
        au = GetComponents<AudioSource>()[1];
    }

    void Update()
    {
        if (isPaused != Globals.paused)
        {
            isPaused = Globals.paused;
            if (isPaused)
                au.Pause();
            else
                au.UnPause();
        }

        if (Globals.paused)
            return;

        if (unlockedGuns > 1)
        {
            if (Input.GetButtonDown("Fire3"))
                pendingGunChange = true;
            // Edge-detects the mobile soft button, so holding it requests only one switch.
            if (softButtonPressed != ControlsMobile.buttonPress[2])
            {
                softButtonPressed = ControlsMobile.buttonPress[2];
                if (softButtonPressed)
                    pendingGunChange = true;
            }
            if (pendingGunChange && shootTimer <= 0f)
            {
                gun = gun == 1 ? 2 : 1;
                shootTimer = switchDelay;
                pendingGunChange = false;
                au.clip = auSwitch;
                au.Play();
            }
        }

        if (shootTimer > 0f)
            shootTimer -= Time.deltaTime;
    }

    public bool Shoot()
    {
        if (gun == 0 || shootTimer > 0f)
            return false;

        // determine firing direction
        bool dir = transform.localScale.x > 0f;
        // With flipToFaceLeft off, positive scale means facing left, so the direction is inverted.
        if (!platformer.flipToFaceLeft)
            dir = !dir;

        Vector2 v = dir ? Vector2.right : Vector2.left;
        var originVect = (Vector3)shotOrigin[gun - 1];
        originVect.x *= transform.localScale.x;

        int pel = pellets[gun - 1];
        if (pel > 0)
        {
            // instantiate and setup bullet
            for (int i = 0; i < pel; i++)
            {
                // A single pellet gets a random slope within ±inaccuracy; several pellets are
                // spread evenly, e.g. 3 pellets at 0.2 give -0.2, 0 and 0.2.
                if (pel == 1)
                    v.y = (Random.value * 2f - 1f) * inaccuracy[gun - 1];
                else
                    v.y = ((float)i / (pel - 1) * 2f - 1f) * inaccuracy[gun - 1];

                int b = Bullet.CreateBullet(v, bulletLifetime[gun - 1]);
                // With no free bullet, Shoot returns false before the sound and cooldown; pellets
                // already spawned stay.
                if (b == -1)
                    return false;
                Bullet.pool[b].transform.position = transform.position + originVect;

                Bullet.pool[b].owner = platformer;
            }
        }

        au.clip = auShoot[gun - 1];
        au.Play();
        anim.ShootAnim();
        shootTimer = shootInterval[gun - 1];
        platformer.noMoveTimer = noMoveInterval[gun - 1];
        platformer.flyback = flyback[gun - 1];
        if (platformer.flyback > 0f)
            platformer.GroundTouched();
        return true;
    }
}
