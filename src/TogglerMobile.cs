/*
 * At start, and only on mobile platforms, switches objects on, off or to the opposite state,
 * skipping empty slots.
 */
using UnityEngine;

public class TogglerMobile : MonoBehaviour
{
    public GameObject[] activates, deactivates, toggles;

    void Start()
    {
        if (!Application.isMobilePlatform)
            return;

        foreach (var a in activates)
            if (a)
                a.SetActive(true);
        foreach (var d in deactivates)
            if (d)
                d.SetActive(false);
        foreach (var t in toggles)
            if (t)
                t.SetActive(!t.activeSelf);
    }
}
