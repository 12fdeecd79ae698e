/*
 * Plays a scripted dialogue one step at a time. Each index across the parallel arrays (line,
 * speaker, sprite, direction, music, anims) describes one step, and a shorter array leaves later
 * steps at defaults. Update waits for any screen transition to end, sets up cutscene state in
 * EnableMe, and then shows each line through the shared SpeechBubble via ApplyStep, advancing on a
 * continue key. Animation switches either apply at once or wait in toDisableAnim/toEnableAnim
 * until the player advances. When the last step passes, the RunOnCompletion components are
 * enabled, and OnDisable restores the GUI, animations and camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScenarioSimple : MonoBehaviour
{
    /// <summary>
    /// -1 means the dialogue hasn't started; OnDisable resets it so re-enabling replays from the
    /// first line.
    /// </summary>
    private int step = -1;
    public string[] line;
    public Transform[] speaker;
    public Sprite[] sprite;
    public bool reenableAnimsAtEnd = true;

    /// <summary>
    /// Before variants act when the step is shown and After variants when the player advances past
    /// it; TempDisable disables at once and re-enables on advance.
    /// </summary>
    public enum AnimSwitch { None, TempDisable, DisableBefore, DisableAfter, EnableBefore, EnableAfter };
    public AnimSwitch[] anims;
    public float[] direction;

    public AudioClip[] music;
    public bool waitIfTransitioning = true;
    public Transitions.Variant requestNextFadeIn;
    /// <summary>
    /// Transforms whose PlayerAnim/PropAnim this scenario disabled; CompletePendings re-enables
    /// them at the end when reenableAnimsAtEnd is set.
    /// </summary>
    List<Transform> pendingRestoreAnims = new List<Transform>();
    /// <summary>
    /// -1 turns the check off; otherwise the scenario is skipped once Globals.lastCheckPoint
    /// reaches this value, e.g. 2 with checkpoint 3 skips.
    /// </summary>
    public int skipIfCheckPointLoaded = -1;

    bool skipped;
    bool quickStep;

    Transform toDisableAnim, toEnableAnim;

    /// <summary>
    /// Each is enabled after the last step, so components that act in OnEnable, such as
    /// TogglerAuto, run right after the dialogue.
    /// </summary>
    public MonoBehaviour[] RunOnCompletion;
    public bool cameraRemovePointOnEnd = true;
    public Transform cameraAddPoint;

    void Awake()
    {
        if (skipIfCheckPointLoaded >= 0 && Globals.lastCheckPoint >= skipIfCheckPointLoaded)
        {
            skipped = true;
            enabled = false;
            return;
        }

        // Transitions.Start picks this up from pendingFadeIn and begins that fade-in.
        if (requestNextFadeIn != Transitions.Variant.NONE)
            Transitions.pendingFadeIn = requestNextFadeIn;
    }

    void OnEnable()
    {
        // Reset on every enable, so OnDisable skips its teardown only when this enable was itself
        // skipped.
        skipped = false;
        if (skipIfCheckPointLoaded >= 0 && Globals.lastCheckPoint >= skipIfCheckPointLoaded)
        {
            skipped = true;
            enabled = false;
            return;
        }
    }

    void EnableMe()
    {
        Globals.ToggleGUI(false, false);
        Globals.me.cutsceneArrow.SetActive(false);
        Globals.ToggleCutscene(line.Length > 0);

        // The prefab's SpeechBubble sets SpeechBubble.me in its Awake, so it can be hidden right
        // away; Say shows it again.
        if (!SpeechBubble.me)
        {
            Instantiate(Globals.me.speechBubblePrefab);
            SpeechBubble.me.gameObject.SetActive(false);
        }

        if (cameraAddPoint)
            CamFollow.me.follow.Add(cameraAddPoint);
    }

    private void OnDisable()
    {
        // A skipped scenario never changed GUI, cutscene or animation state, so there is nothing
        // to undo.
        if (skipped)
            return;

        step = -1;

        CompletePendings();

        Globals.ToggleGUI(true, false);
        Globals.ToggleCutscene(false);

        if (SpeechBubble.me)
            SpeechBubble.me.gameObject.SetActive(false);

        if (cameraRemovePointOnEnd && cameraAddPoint)
            CamFollow.me.follow.Remove(cameraAddPoint);
    }

    void Update()
    {
        if (Globals.paused)
            return;

        if (step < 0)
        {
            // Until Transitions.inProgress returns to 0, the dialogue stays unstarted and checks
            // again each frame.
            if (waitIfTransitioning && Transitions.inProgress != 0f)
                return;
            step = 0;
            EnableMe();
            if (step < line.Length)
                ApplyStep();
            else
            {
                foreach (var rfc in RunOnCompletion)
                    rfc.enabled = true;
                enabled = false;
            }
        }

        bool wasKeyPressed = SpeechBubble.GetKeyContinue();
        if (SpeechBubble.me.isComplete || quickStep)
        {
            // Shows the arrow for normal lines and hides it for quick steps, touching it only when
            // its state differs.
            if (Globals.me.cutsceneArrow.activeSelf == quickStep)
                Globals.me.cutsceneArrow.SetActive(!quickStep);

            if (wasKeyPressed || quickStep)
            {
                // After-switches are applied only now, as the player leaves the step that set
                // them.
                if (toDisableAnim)
                {
                    var pa = toDisableAnim.GetComponent<PlayerAnim>();
                    var pra = toDisableAnim.GetComponent<PropAnim>();
                    if (pa)
                        pa.enabled = false;
                    if (pra)
                        pra.enabled = false;
                    pendingRestoreAnims.Add(toDisableAnim);
                    toDisableAnim = null;
                }
                if (toEnableAnim)
                {
                    var pa = toEnableAnim.GetComponent<PlayerAnim>();
                    var pra = toEnableAnim.GetComponent<PropAnim>();
                    if (pa)
                        pa.enabled = true;
                    if (pra)
                        pra.enabled = true;
                    pendingRestoreAnims.RemoveAll(t => t == toEnableAnim);
                    toEnableAnim = null;
                }
                step++;
                if (step < line.Length)
                    ApplyStep();
                else
                {
                    foreach (var rfc in RunOnCompletion)
                        rfc.enabled = true;
                    enabled = false;
                }
            }
        }
        else
        {
            if (Globals.me.cutsceneArrow.activeSelf)
                Globals.me.cutsceneArrow.SetActive(false);
            // A press while text is still typing only reveals it in full; another press is needed
            // to advance.
            if (wasKeyPressed)
                SpeechBubble.me.CompleteNow();
        }
    }

    /// <summary>
    /// Applies a DisableAfter left from the last step, then re-enables every remembered transform
    /// that still exists if reenableAnimsAtEnd is set; the list is cleared either way so a replay
    /// starts fresh.
    /// </summary>
    void CompletePendings()
    {
        if (toDisableAnim)
        {
            var pa = toDisableAnim.GetComponent<PlayerAnim>();
            var pra = toDisableAnim.GetComponent<PropAnim>();
            if (pa)
                pa.enabled = false;
            if (pra)
                pra.enabled = false;
            pendingRestoreAnims.Add(toDisableAnim);
            toDisableAnim = null;
        }

        if (reenableAnimsAtEnd)
        {
            foreach (var t in pendingRestoreAnims)
            {
                if (!t)
                    continue;
                var pa = t.GetComponent<PlayerAnim>();
                var pra = t.GetComponent<PropAnim>();
                if (pa)
                    pa.enabled = true;
                if (pra)
                    pra.enabled = true;
            }
        }
        pendingRestoreAnims.Clear();
    }

    void ApplyStep()
    {
        // A step with no speaker entry defaults to the first Platformer2D in its list.
        Transform spkr = Platformer2D.list[0].transform;
        if (step < speaker.Length && speaker[step])
            spkr = speaker[step];

        // A nonzero direction becomes the speaker's scale.x, e.g. -1 mirrors it; 0 leaves facing
        // unchanged.
        if (step < direction.Length && direction[step] != 0f)
        {
            var scale = spkr.localScale;
            scale.x = direction[step];
            spkr.localScale = scale;
        }

        SpeechBubble.me.Say(line[step], spkr);
        // An empty line hides the bubble and marks it complete, and quickStep then moves on
        // without input.
        quickStep = line[step].Equals(string.Empty);

        Sprite spr = null;
        if (step < sprite.Length)
            spr = sprite[step];
        var rndr = spkr.GetComponent<SpriteRenderer>();
        // The speaker needs a SpriteRenderer whenever a sprite is given for this step.
        if (spr)
            rndr.sprite = spr;

        if (step < music.Length && music[step])
            Music.FadeToClip(music[step]);

        AnimSwitch sw = AnimSwitch.None;
        if (step < anims.Length)
            sw = anims[step];
        if (sw == AnimSwitch.None)
            return;

        var pla = spkr.GetComponent<PlayerAnim>();
        var prop = spkr.GetComponent<PropAnim>();
        switch (sw)
        {
            case AnimSwitch.DisableBefore:
                pendingRestoreAnims.Add(spkr);
                if (pla)
                    pla.enabled = false;
                if (prop)
                    prop.enabled = false;
                break;
            case AnimSwitch.EnableBefore:
                pendingRestoreAnims.RemoveAll(t => t == spkr);
                if (pla)
                    pla.enabled = true;
                if (prop)
                    prop.enabled = true;
                break;
            case AnimSwitch.TempDisable:
                // Storing the speaker in toEnableAnim makes the advance that leaves this step turn
                // its animation back on.
                toEnableAnim = spkr;
                if (pla)
                    pla.enabled = false;
                if (prop)
                    prop.enabled = false;
                break;
            case AnimSwitch.DisableAfter:
                toDisableAnim = spkr;
                break;
            case AnimSwitch.EnableAfter:
                toEnableAnim = spkr;
                break;
        }
    }
}
