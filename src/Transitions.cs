/*
 * Runs full-screen wipes by animating a SpriteMask's alphaCutoff. StartFade picks the mask sprite
 * and mirroring for a direction and sets the static inProgress to +1 for fade-in or -1 for
 * fade-out, and Update advances the wipe over duration seconds. A fade-out hides the GUI and
 * leaves the mask up; the mask is removed and the GUI shown again only when a later fade-in ends.
 * Start begins any fade-in requested through pendingFadeIn.
 */
using UnityEngine;

public class Transitions : MonoBehaviour
{
    public static Transitions me;
    public SpriteMask mask;
    float timer;
    public float duration = 1f;
    public static float inProgress;
    public enum Type { FADEOUT, FADEIN };
    public enum Variant { NONE, DIR_RIGHT, DIR_UP, DIR_LEFT, DIR_DOWN };
    public static Variant pendingFadeIn = Variant.NONE;
    public static bool pendingShowGUI;
    /// <summary>
    /// The first five updates of a running fade don't advance it; the counter is never reset, so
    /// only this instance's first fade is held.
    /// </summary>
    int preUpdate = 5;

    void Start()
    {
        me = this;
        if (pendingFadeIn != Variant.NONE)
        {
            StartFade(Type.FADEIN, pendingFadeIn);
            pendingFadeIn = Variant.NONE;
        }
    }

    void Update()
    {
        if (Globals.paused)
            return;

        if (inProgress == 0f)
            return;

        if (preUpdate > 0)
            preUpdate--;
        else
            timer += Time.deltaTime / duration;

        if (timer > 1f)
        {
            if (inProgress > 0f)
            {
                mask.gameObject.SetActive(false);
                if (pendingShowGUI)
                {
                    Globals.ToggleGUI(true, false);
                    pendingShowGUI = false;
                }
            }
            inProgress = 0f;
        }
        else
        {
            // Fade-out lowers the cutoff from 1 to 0 and fade-in raises it, e.g. timer 0.25 gives
            // 0.75 and 0.25.
            if (inProgress < 0f)
                mask.alphaCutoff = 1f - timer;
            else
                mask.alphaCutoff = timer;
        }
    }

    public Sprite sprUp, sprRight;
    public Variant testFade = Variant.DIR_RIGHT;

    public static void StartFade(Type type, Variant variant)
    {
        me.timer = 0f;
        // NONE only clears inProgress and leaves the mask as it is.
        if (variant == Variant.NONE)
        {
            inProgress = 0f;
            return;
        }
        if (type == Type.FADEOUT)
        {
            Globals.ToggleGUI(false, false);
            pendingShowGUI = true;
        }
        inProgress = type == Type.FADEIN ? 1 : -1;
        // Vertical wipes use sprUp and horizontal ones sprRight; the -1 scale flips below mirror
        // them for the opposite direction.
        if (variant == Variant.DIR_DOWN || variant == Variant.DIR_UP)
            me.mask.sprite = me.sprUp;
        else
            me.mask.sprite = me.sprRight;
        Vector3 direction = Vector3.one;
        if (type == Type.FADEIN)
        {
            if (variant == Variant.DIR_LEFT)
                direction.x = -1f;
            else if (variant == Variant.DIR_DOWN)
                direction.y = -1f;
        }
        else
        {
            if (variant == Variant.DIR_RIGHT)
                direction.x = -1f;
            else if (variant == Variant.DIR_UP)
                direction.y = -1f;
        }
        me.mask.transform.localScale = direction;
        me.mask.alphaCutoff = type == Type.FADEIN ? 0f : 1f;
        me.mask.gameObject.SetActive(true);
    }
}
