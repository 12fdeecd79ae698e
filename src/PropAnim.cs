/*
 * Runs independent visual effects, each switched on by its own flag. These are a looping frame
 * animation, time-based blinking, and movement between initPos and initPos+scrollOffset. A last
 * effect flips the x scale toward the nearest Platformer2D.
 */
using UnityEngine;

public class PropAnim : MonoBehaviour {
	public bool isAnimated = false;
	public Sprite[] sprAnim;
	public float speedAnim;
	float timer;
	public bool isBlinking = false;
	public float blinkPeriod;
	public bool isScrolling=false;
	public Vector3 scrollOffset;
	public float scrollSpeed;
	public bool onlySlide=false, useAnimCurve=false;
	public AnimationCurve curve;
	public bool facePlayer=false;
	
	SpriteRenderer rndr;
	Vector3 initPos, initScale;
	void Start() {
		rndr = GetComponent<SpriteRenderer>();
		initPos=transform.position;
		initScale=transform.localScale;
		}
	void Update () {
		if(Globals.paused)return;
		if(isAnimated) {
			timer=(timer+Time.deltaTime*speedAnim)%sprAnim.Length;
			rndr.sprite=sprAnim[(int)timer];
			}
		if(isBlinking)rndr.enabled=Time.time%blinkPeriod<0.5f*blinkPeriod;
		if(isScrolling) {
			float t=0;
			// onlySlide gives a sawtooth 0→1 that restarts. Otherwise t goes 0→1→0. Example:
			// scrollSpeed 0.5 makes each sawtooth cycle 2 s.
			if(onlySlide)t=Time.time*scrollSpeed%1;
			else t=Mathf.PingPong(Time.time*scrollSpeed,1);
			// The curve remaps t, so it should map 0..1 to the wanted fraction of scrollOffset.
			if(useAnimCurve)t=curve.Evaluate(t);
			transform.position=initPos+scrollOffset*t;
			}
		if(!facePlayer)return;
		Platformer2D theOne=null;
		float theSqrDist=0;
		for(int i=0;i<Platformer2D.list.Count;i++) {
			Platformer2D p=Platformer2D.list[i];
			float sqrDist=(transform.position-p.transform.position).sqrMagnitude;
			// Picks the nearest player by squared distance.
			if(theOne==null || sqrDist<theSqrDist) {
				theOne=p;
				theSqrDist=sqrDist;
				}
			}
		if(theOne!=null) {
			Vector3 wantsLS=initScale;
			// Mathf.Sign returns 1 for zero, so a player directly above or below leaves the scale
			// unflipped.
			wantsLS.x*=Mathf.Sign(theOne.transform.position.x-transform.position.x);
			transform.localScale=wantsLS;
			}
		}
	}
