/*
 * Animates a door that opens, lingers, then closes again, releasing zombies once fully open.
 * Opening begins when the public delta is set positive, and the end of the linger sets it to -1 to
 * close. At full opening, each mockup sprite is hidden and replaced by a spawned zombie that faces
 * and targets the first entry in Platformer2D.list. When fully closed, the mockups reappear. Door
 * pieces move between their start positions and start plus doorOpen, in proportion to open.
 */
using UnityEngine;

public class ZombieDoor : MonoBehaviour
{
    public GameObject zombiePrefab;
    public float openSpeed = 1.5f, lingerOpen = 1f;

    public Transform[] door;
    public Vector3[] doorOpen;
    private Vector3[] doorOrigin;
    private float open;
    public float delta;

    public SpriteRenderer[] mockup;

    float lingerTimer;
    private AudioSource au;
    float prevdelta;
    public GameObject[] spawns;
	private bool isPaused;

	// Start is called before the first frame update
	void Start()
    {
        doorOrigin = new Vector3[door.Length];
        for (int i = 0; i < door.Length; i++)
        {
            doorOrigin[i] = door[i].localPosition;
        }
        // spawns gets one slot per mockup and is overwritten on every full opening.
        spawns = new GameObject[mockup.Length];
        au = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
		if (isPaused != Globals.paused)
		{
			isPaused = Globals.paused;
			if (isPaused && au)
				au.Pause();
			else if (au)
				au.UnPause();
		}

		if (Globals.paused)
			return;

		if (delta != 0)
        {
            // The opening sound starts only on the frame delta turns positive.
            if (delta > 0 && prevdelta <= 0 && au)
                au.Play();

            // While lingering, open stays fixed. When the linger runs out, delta becomes -1 and
            // the door starts closing.
            if (lingerTimer <= 0)
            {
                open += Time.deltaTime * openSpeed * delta;
            }
            else
            {
                lingerTimer -= Time.deltaTime;
                if (lingerTimer <= 0)
                    delta = -1;
            }

            // open is clamped to exactly 1 and the check is strict, so this branch and the
            // spawning run once per opening. With lingerOpen at 0 or less the door simply stays
            // open.
            if (open > 1f)
            {
                open = 1f;
                lingerTimer = lingerOpen;
                if (lingerOpen <= 0)
                    delta = 0;

                for (int i = 0; i < mockup.Length; i++)
                {
                    SpriteRenderer mock = mockup[i];
                    mock.enabled = false;
                    GameObject zombie = Instantiate(zombiePrefab, mock.transform.position, zombiePrefab.transform.localRotation);
                    spawns[i] = zombie;
                    Platformer2D plat = Platformer2D.list[0];
                    if (plat)
                    {
                        ZombieAnim anim = zombie.GetComponent<ZombieAnim>();
                        if (anim != null)
                        {
                            float face = plat.transform.position.x - transform.position.x;
                            anim.FaceTowards(face);
                        }
                        ZombieAI ai = zombie.GetComponent<ZombieAI>();
                        if (ai != null)
                        {
                            // noSurprise makes the zombie chase at once. NoticeMe runs before the
                            // zombie's Start, whose FaceTowards then uses the lastDir set here.
                            ai.NoticeMe(plat, true);
                        }
                    }
                }
            }
            else if (open < 0)
            {
                open = 0;
                delta = 0;
                foreach (SpriteRenderer mock in mockup)
                    mock.enabled = true;
            }
            for (int i = 0; i < door.Length; i++)
            {
                // For example, open 0.5 puts each piece halfway between its origin and origin plus
                // doorOpen.
                door[i].localPosition = doorOrigin[i] + doorOpen[i] * open;
            }
        }
        prevdelta = delta;
    }
}
