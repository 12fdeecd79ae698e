/*
 * Plays the sprite frames once at speedAnim frames per second, then hides the renderer, and
 * destroys the object when lifetime runs out, whether or not the animation has finished.
 */
using UnityEngine;

public class AnimSingle : MonoBehaviour {
	public float lifetime = 1.5f;
	public Sprite[] sprAnim;
	public float speedAnim;

	private float timer;
	private SpriteRenderer rndr;

	void Start () {
		rndr = GetComponent<SpriteRenderer>();
	}

	void Update () {
		if(Globals.paused) return;

		if(rndr.enabled){
			rndr.sprite = sprAnim[(int)timer];
			timer += Time.deltaTime * speedAnim;
			if(timer >= sprAnim.Length) rndr.enabled = false;
		}

		lifetime -= Time.deltaTime;

		if(lifetime < 0f) Destroy(gameObject);
	}
}
