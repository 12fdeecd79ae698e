/*
 * On each enable within an optional checkpoint range, it activates, deactivates, toggles or starts
 * a ScenarioSimple on each listed object, then may play its AudioSource. success records whether
 * anything changed, so OnlyIfWorked plays only then.
 */
using UnityEngine;

public class TogglerAuto : MonoBehaviour
{
    public GameObject[] objects;
    public enum Action { Activate, Deactivate, Toggle, RunScenario };
    public Action action;
    public enum Sound { No, Yes, OnlyIfWorked };
    public Sound playSound;
    public int requireCheckPointAtLeast = -1;
    public int requireCheckPointAtMost = -1;

    public bool fireOnce;
    bool fired;

    void OnEnable()
    {
        // A bound of -1 disables that side of the range; e.g. at least 2 and at most 4 runs only
        // for checkpoints 2 to 4.
        if (requireCheckPointAtLeast >= 0 && Globals.lastCheckPoint < requireCheckPointAtLeast)
            return;
        if (requireCheckPointAtMost >= 0 && Globals.lastCheckPoint > requireCheckPointAtMost)
            return;
        if (fireOnce && fired)
            return;

        // Toggle counts as success up front.
        bool success = action == Action.Toggle;
        foreach (var obj in objects)
        {
            if (obj)
            {
                if (action == Action.RunScenario)
                {
                    var scenario = obj.GetComponent<ScenarioSimple>();
                    if (scenario)
                    {
                        // Both the object and the component are switched on, so the scenario's
                        // Update starts the dialogue.
                        if (!obj.activeSelf)
                        {
                            obj.SetActive(true);
                            success = true;
                        }
                        if (!scenario.enabled)
                        {
                            scenario.enabled = true;
                            success = true;
                        }
                    }
                }
                else if (action == Action.Toggle)
                    obj.SetActive(!obj.activeSelf);
                else
                {
                    bool active = true;
                    if (action == Action.Deactivate)
                        active = false;
                    if (obj.activeSelf != active)
                    {
                        obj.SetActive(active);
                        success = true;
                    }
                }
            }
        }
        if (playSound != Sound.No)
        {
            // Needs an AudioSource whenever playSound isn't No.
            var au = GetComponent<AudioSource>();
            if (success || playSound == Sound.Yes)
                au.Play();
        }
        // Only reached past the gates, so an enable rejected by the checkpoint range doesn't use
        // up fireOnce.
        fired = true;
    }
}
