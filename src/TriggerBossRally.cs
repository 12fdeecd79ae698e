/*
 * Makes the boss Rally either when this object is enabled (doOnEnable) or when a collider enters
 * its 2D trigger, optionally only during one boss phase, and can then deactivate itself.
 */
using UnityEngine;

public class TriggerBossRally : MonoBehaviour
{
    public BossDoctor boss;
    public bool doOnEnable, disableAfterwards;
    /// <summary>
    /// A negative onlyForPhase accepts any phase.
    /// </summary>
    public int onlyForPhase = -1;

    private void OnEnable()
    {
		if (doOnEnable)
        {
			if (onlyForPhase >= 0 && boss.phase != onlyForPhase)
				return;
            boss.Rally();
            if (disableAfterwards)
                gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
		if (doOnEnable)
			return;
		if (onlyForPhase >= 0 && boss.phase != onlyForPhase)
			return;
		boss.Rally();
		if (disableAfterwards)
			gameObject.SetActive(false);
	}
}
