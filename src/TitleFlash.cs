/*
 * Reveals this object's child sprites in turn, staggered by delayInit plus delayPerChild per child
 * index. A child with a SpriteMask fades out an overlay renderer on its own first child, while
 * other children ramp their colour from black to white. Any child can also drive scale.y from a
 * curve.
 */
using UnityEngine;

public class TitleFlash : MonoBehaviour
{
    Transform[] children;
    SpriteMask[] masks;
    SpriteRenderer[] rndrs;
    SpriteRenderer[] flashes;
    float timer;
    public float fadeDur = 1f;
    public float delayInit, delayPerChild;
    public bool affectScaleY;
    public AnimationCurve curveScaleY;

    void Start()
    {
        children = new Transform[transform.childCount];
        masks = new SpriteMask[children.Length];
        rndrs = new SpriteRenderer[children.Length];
        flashes = new SpriteRenderer[children.Length];
        for (int i = 0; i < transform.childCount; i++)
        {
            children[i] = transform.GetChild(i);
            rndrs[i] = children[i].GetComponent<SpriteRenderer>();

            masks[i] = children[i].GetComponent<SpriteMask>();
            if (masks[i])
            {
                masks[i].sprite = rndrs[i].sprite;
                flashes[i] = children[i].GetChild(0).GetComponent<SpriteRenderer>();
            }
        }
    }

    void Update()
    {
        timer += Time.deltaTime;

        for (int i = 0; i < children.Length; i++)
        {
            // f is above 1 before a child starts, 1 at its start and 0 after fadeDur; e.g.
            // delayInit 0.5, delayPerChild 0.2, fadeDur 1, child 2 at timer 1.4 gives 0.5.
            float f = 1f - (timer - delayPerChild * i - delayInit) / fadeDur;
            if (flashes[i])
            {
                if (f > 0f)
                {
                    var c = flashes[i].color;
                    c.a = Mathf.Clamp01(f);
                    flashes[i].color = c;
                }
                else
                    flashes[i].enabled = false;
            }
            else
            {
                // Color.Lerp clamps, so the child stays black before its start and white after.
                rndrs[i].color = Color.Lerp(Color.black, Color.white, 1f - f);
                if (!rndrs[i].enabled && f <= 1f)
                    rndrs[i].enabled = true;
            }
            if (affectScaleY)
            {
                var scale = children[i].localScale;
                scale.y = curveScaleY.Evaluate(1f - f);
                children[i].localScale = scale;
            }
        }
    }
}
