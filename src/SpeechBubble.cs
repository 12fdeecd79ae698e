/*
 * Shows one caption beside a speaker with a typewriter effect. Say sets the text and speaker,
 * Update reveals the text at textSpeed characters per second while following the speaker, and
 * CompleteNow reveals all of it at once. Callers reach the instance through me, and WaitFor polls
 * continue presses against isComplete.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeechBubble : MonoBehaviour
{
    public static SpeechBubble me;
    Transform attachTo;
    string caption = string.Empty;
    public Text text;
    public float textSpeed = 40f;
    float timer;
    public bool isComplete;
    public static string tagBegin = "<color=black>", tagEnd = "</color>";
    Vector3 offset;
    void Awake()
    {
        me = this;
        // The starting local position is reused as a world-space offset from the speaker.
        offset = transform.localPosition;
    }

    private void Update()
    {
        if (Globals.paused)
            return;

        if (attachTo)
            transform.position = attachTo.position + offset;

        int prevInt = (int)timer;

        // This uses last frame's count, so isComplete turns true on the frame after the last
        // character appears.
        isComplete = prevInt >= caption.Length;
        if (isComplete)
            return;
        timer = Mathf.Min(timer + Time.deltaTime * textSpeed, caption.Length);

        int nowInt = (int)timer;
        if (nowInt > prevInt)
        {
            // The revealed prefix is wrapped in tagBegin/tagEnd and the rest left plain: "Hello"
            // at timer 2 becomes <color=black>He</color>llo.
            var sb = new System.Text.StringBuilder(tagBegin.Length + nowInt + tagEnd.Length);
            sb.Append(tagBegin);
            sb.Append(caption.Substring(0, nowInt));
            sb.Append(tagEnd);
            sb.Append(caption.Substring(nowInt));
            text.text = sb.ToString();
        }
    }

    public void Say(string text, Transform speaker)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        attachTo = speaker;
        if (attachTo)
            transform.position = attachTo.position + offset;
        caption = text;
        this.text.text = text;
        timer = 0f;

        // Empty text hides the bubble and counts as complete at once.
        bool active = text.Equals(string.Empty) == false;
        isComplete = !active;
        if (gameObject.activeSelf != active)
            gameObject.SetActive(active);
    }

    public void CompleteNow()
    {
        timer = caption.Length;
        text.text = tagBegin + caption + tagEnd;
        isComplete = true;
    }

    public static bool GetKeyContinue()
    {
        return Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Jump") || Input.GetMouseButtonDown(0);
    }

    public static bool WaitFor()
    {
        if (Globals.paused)
            return false;

        bool wasKeyPressed = GetKeyContinue();

        // Returns true only for a press after the text is complete; a press during typing just
        // completes it.
        if (me.isComplete)
        {
            if (!Globals.me.cutsceneArrow.activeSelf)
                Globals.me.cutsceneArrow.SetActive(true);
            if (wasKeyPressed)
                return true;
        }
        else
        {
            if (Globals.me.cutsceneArrow.activeSelf)
                Globals.me.cutsceneArrow.SetActive(false);
            if (wasKeyPressed)
                me.CompleteNow();
        }
        return false;
    }
}
