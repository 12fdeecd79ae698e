/*
 * Moves a set of transforms along a looping curve, each shifted in phase by its index, using
 * unscaled time so the motion continues while the time scale is zero. When expandDur is positive,
 * the transforms start at their parent's origin and spread out to their initial positions along
 * expandCurve.
 */
using UnityEngine;

public class WavyFX : MonoBehaviour
{
    public Transform[] transforms;
    private Vector3[] initPos;
    public Vector3 scrollOffset;
    public float scrollPeriod, charWeight = 1f;
    public AnimationCurve curve;
    public float expandDur;
    float expandTimer;
    public AnimationCurve expandCurve;

    // Start is called before the first frame update
    void Start()
    {
        initPos = new Vector3[transforms.Length];
        for (int i = 0; i < transforms.Length; i++)
        {
            initPos[i] = transforms[i].localPosition;
            if (expandDur > 0f)
                transforms[i].localPosition = Vector3.zero;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A non-positive scrollPeriod makes Update do nothing at all, including the expansion.
        if (scrollPeriod <= 0f)
            return;

        if (expandDur > 0f && expandTimer < expandDur)
        {
            expandTimer += Time.unscaledDeltaTime;
            if (expandTimer > expandDur) expandTimer = expandDur;
        }

        for (int i = 0; i < transforms.Length; i++)
        {
            // The phase shift is scrollPeriod × i/n × charWeight. With 4 transforms, period 2 and
            // weight 1, the shifts are 0, 0.5, 1 and 1.5 s.
            float timer = Time.unscaledTime + scrollPeriod * ((float)i / transforms.Length) * charWeight;
            Vector3 offset = initPos[i];
            // The expansion scales the stored offset, not the wave, so it acts on distance from
            // the parent's origin.
            if (expandDur > 0f)
                offset *= expandCurve.Evaluate(expandTimer / expandDur);
            transforms[i].localPosition = offset + scrollOffset * curve.Evaluate(timer % scrollPeriod);
        }
    }
}
