/*
 * Animates a water tile whose frame rate jumps to maxSpeed on contact and decays linearly back to
 * minSpeed at speedDecay per second. Contact also raises the global water volume target, counts as
 * ground for Platformer2D bodies, and may spawn a splash. Because lastSplash is static, all tiles
 * share the 1 s spacing between splashes.
 */
using UnityEngine;

public class WaterTile : MonoBehaviour
{
    public Sprite[] sprite;
    private SpriteRenderer rndr;
    public float minSpeed, maxSpeed, speedDecay;
    float speed, timer;
    public static float lastSplash;
    public const float minSplashSpeed = -5f, minSplashInterval = 1f;

    // Start is called before the first frame update
    void Start()
    {
        rndr = GetComponent<SpriteRenderer>();
        speed = minSpeed;
    }

    // Update is called once per frame
    void Update()
    {
		if (Globals.paused)
			return;

		if (speed > minSpeed)
            speed = Mathf.Max(minSpeed, speed - speedDecay * Time.deltaTime);

        // The timer is a frame index that wraps at the sprite count. For example, 4 sprites at
        // speed 8 loop every 0.5 s.
        timer = (timer + Time.deltaTime * speed) % sprite.Length;
        rndr.sprite = sprite[(int)timer];
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        speed = maxSpeed;
        Globals.me.waterTargetVolume = 1f;
        Platformer2D plat = collision.gameObject.GetComponent<Platformer2D>();
        if (plat != null)
        {
            plat.GroundTouched();
            // A splash needs a downward speed above 5 units per second. It appears at the body's
            // x, at this tile's height plus Globals.splashOffset.
            if (plat.velocity.y < minSplashSpeed && Time.time > lastSplash + minSplashInterval)
            {
                lastSplash = Time.time;
                Vector3 pos = collision.transform.position;
                pos.y = transform.position.y + Globals.splashOffset;
                Instantiate(Globals.me.splashPrefab, pos, Quaternion.identity);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        Platformer2D plat = collision.gameObject.GetComponent<Platformer2D>();
        // Only a moving body keeps the water stirred while it stays inside.
        if (plat != null && plat.velocity != Vector2.zero)
        {
            speed = maxSpeed;
            Globals.me.waterTargetVolume = 1f;
        }
    }

}
