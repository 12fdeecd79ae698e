/*
 * Runs the same activate, deactivate, toggle or start-scenario actions as TogglerAuto, but when a
 * 2D collider enters this object's trigger, with no checkpoint gate.
 */
using UnityEngine;

public class TogglerTrigger : MonoBehaviour
{
    public GameObject[] objects;
    public enum Action { Activate, Deactivate, Toggle, RunScenario };
    public Action action;
    public enum Sound { No, Yes, OnlyIfWorked };
    public Sound playSound;

    public bool fireOnce;
    bool fired;

    /// <summary>
    /// The entering collider isn't inspected, so any 2D collider that enters fires the action.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (fireOnce && fired)
            return;

        // Starts true for Toggle; otherwise it turns true only when an object or scenario is
        // actually switched, which is what OnlyIfWorked waits on.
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
        // With fireOnce set, only the first entry acts.
        fired = true;
    }
}
