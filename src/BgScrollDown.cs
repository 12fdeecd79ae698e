/*
 * Slides each background layer down from its starting local position over bgScrollDur seconds,
 * following the curve and scaled per layer by BGfactors; in the main menu it keeps scrolling even
 * while paused.
 */
using UnityEngine;

public class BgScrollDown : MonoBehaviour {
	public Transform[] BGs;
	public float[] BGfactors;
	private Vector3[] BGorigins;
	public float bgScrollDur;
	public AnimationCurve bgScrollCurve;
	
	private float timer;
	
	void Start () {
		BGorigins = new Vector3[BGs.Length];
		for(int i=0; i<BGs.Length; i++){
			BGorigins[i] = BGs[i].localPosition;
		}
	}
	
	void Update () {
		if(Globals.paused && !Globals.isMainMenu()) return;
		
		timer += Time.deltaTime;
		// Clamping holds every layer at the curve's final value once the scroll has finished.
		if(timer > bgScrollDur) timer = bgScrollDur;
		float factor = bgScrollCurve.Evaluate(timer / bgScrollDur);
		
		for(int i=0; i<BGs.Length; i++){
			BGs[i].localPosition = BGorigins[i] + factor * BGfactors[i] * Vector3.down;
		}
	}
}
