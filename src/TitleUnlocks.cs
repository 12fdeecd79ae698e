/*
 * Enables level buttons up to the saved highest unlocked level, with editor-only R and T keys that
 * lock back to the first level or unlock all.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleUnlocks : MonoBehaviour
{
    public Button[] buttons;

    private void OnEnable()
    {
        // Button i stands for level validLevelMin + i, and an out-of-range save falls back to the
        // first level; e.g. min 1 with 3 saved enables buttons 0 to 2.
        int unl = PlayerPrefs.GetInt("unlockedlevels", 1);
        if (unl < Globals.me.validLevelMin || unl > Globals.me.validLevelMax)
            unl = Globals.me.validLevelMin;
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].interactable = i + Globals.me.validLevelMin <= unl;
    }

    void Update()
    {
        if (Application.isEditor && Input.GetKeyDown(KeyCode.R))
        {
            PlayerPrefs.SetInt("unlockedlevels", Globals.me.validLevelMin);
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].interactable = i == 0;
        }
        if (Application.isEditor && Input.GetKeyDown(KeyCode.T))
        {
            PlayerPrefs.SetInt("unlockedlevels", Globals.me.validLevelMax);
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].interactable = true;
        }
    }
}
