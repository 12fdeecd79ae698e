/*
 * Spawns a zombie rising out of the ground after a delay, once a collider enters the trigger, or
 * leaves it when activateOnExit is set, then removes itself. The countdown only runs while
 * unpaused and starts with the first recorded collider. A later collider replaces mytarget without
 * resetting timer. TriggerMe can also be called directly and returns the new zombie.
 */
using UnityEngine;

public class ZombieTrap : MonoBehaviour
{
    public GameObject zombiePrefab;
    public bool activateOnExit;

    float timer;
    public float delay;
    Transform mytarget;
    private void Update()
    {
        if (Globals.paused)
            return;

		if (mytarget != null)
        {
            timer += Time.deltaTime;
            if (timer > delay)
                TriggerMe(mytarget);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (activateOnExit)
            return;
        mytarget = collision.transform;
    }


    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!activateOnExit)
            return;
        mytarget = collision.transform;
    }

    public GameObject TriggerMe(Transform target)
    {
        GameObject zombie = Instantiate(zombiePrefab, transform.position, zombiePrefab.transform.localRotation);
        ZombieAnim anim = zombie.GetComponent<ZombieAnim>();
        // rising is set before the zombie's Start runs, so its first rise frame shows and slot 3's
        // sound plays.
        anim.rising = true;
        if (target)
        {
            float face = target.position.x - transform.position.x;
            anim.FaceTowards(face);

            Platformer2D plat = target.GetComponent<Platformer2D>();
            ZombieAI ai = zombie.GetComponent<ZombieAI>();
            if (plat != null && ai != null)
            {
                ai.NoticeMe(plat, true);
            }
        }
        // The trap object is destroyed after spawning, which ends its countdown.
        Destroy(gameObject);
        return zombie;
    }
}
