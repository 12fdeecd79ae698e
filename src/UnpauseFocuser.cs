/*
 * Selects the assigned UI Selectable each time the global pause flag changes from true to false.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnpauseFocuser : MonoBehaviour
{
    public Selectable selectable;
    bool paused;

    // Update is called once per frame
    void Update()
    {
        if (paused != Globals.paused)
        {
            paused = Globals.paused;
            if (!paused)
            {
                selectable.Select();
            }
        }
    }
}
