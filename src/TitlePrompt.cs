/*
 * Shows toActivate after activateDelay. The first key press swaps it for activateOnPress, plays a
 * sound, and then slides and scales this object to matchTransform over matchDur. toBlink flashes
 * on its own in unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitlePrompt : MonoBehaviour
{
    public GameObject toActivate;
    public float activateDelay;
    float timer;
    public Text toBlink;
    public float blinkPeriod;
    AudioSource au;

    public GameObject activateOnPress;
    bool pressed;

    public Transform matchTransform;
    public float matchDur;
    float matchTimer;

    Vector3 posInit, scaleInit;

    void Start()
    {
        au = GetComponent<AudioSource>();
        posInit = transform.localPosition;
        scaleInit = transform.localScale;
    }

    void Update()
    {
        if (toActivate)
        {
            if (timer < activateDelay)
            {
                timer += Time.deltaTime;
                if (timer >= activateDelay)
                {
                    toActivate.SetActive(true);
                }
            }
            if (!pressed && Input.anyKeyDown && activateOnPress && !activateOnPress.activeSelf)
            {
                pressed = true;
                toActivate.SetActive(false);
                // Pinning timer at the delay keeps toActivate from being shown again.
                timer = activateDelay;
                activateOnPress.SetActive(true);
                if (au)
                    au.Play();
                else
                    Globals.me.ClickSound();
            }
            else if (pressed && matchTimer < matchDur)
            {
                // Uses unscaled time, so the move runs even at timeScale 0; a matchDur of 0 skips
                // the move entirely.
                matchTimer = Mathf.Min(matchTimer + Time.unscaledDeltaTime, matchDur);
                transform.localPosition = Vector3.Lerp(posInit, matchTransform.localPosition, matchTimer / matchDur);
                transform.localScale = Vector3.Lerp(scaleInit, matchTransform.localScale, matchTimer / matchDur);
            }
        }

        // Visible during the first half of each period, e.g. a period of 1 shows it for 0–0.5 s of
        // every second.
        if (toBlink)
            toBlink.enabled = Time.unscaledTime % blinkPeriod < 0.5f * blinkPeriod;
    }
}
