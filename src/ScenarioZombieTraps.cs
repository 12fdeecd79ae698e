using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fires each trap once when the cutscene clock crosses its delay, then returns control after
/// totalDelay.
/// </summary>
public class ScenarioZombieTraps : MonoBehaviour
{
    public Transform camOffseter;
    public ZombieTrap[] trap;
    public float[] delay;
    float timer;

    public float totalDelay;
    public MonoBehaviour[] RunOnCompletion;

    void Start()
    {
        Globals.ToggleGUI(false, false);
        Globals.ToggleCutscene(true);

        Globals.me.cutsceneArrow.SetActive(false);
        if (SpeechBubble.me)
            SpeechBubble.me.gameObject.SetActive(false);

        if (camOffseter)
            CamFollow.me.follow.Add(camOffseter);
    }

    void Update()
    {
        if (Globals.paused)
            return;

        float prevTimer = timer;
        timer += Time.deltaTime;

        for (int i = 0; i < trap.Length; i++)
        {
            // delay must be at least as long as trap. Crossing is tested as prev <= t < now so
            // each trap fires exactly once even across long frames, a delay of 0 on the first.
            float t = delay[i];
            if (prevTimer <= t && timer > t)
            {
                trap[i].TriggerMe(null);
            }
        }

        if (timer > totalDelay)
        {
            Globals.ToggleGUI(true, false);
            Globals.ToggleCutscene(false);

            foreach (var rfc in RunOnCompletion)
                if (rfc)
                    rfc.enabled = true;

            if (camOffseter)
                CamFollow.me.follow.Remove(camOffseter);

            enabled = false;
        }
    }
}
