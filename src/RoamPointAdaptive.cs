/*
 * Keeps this point at its start x, lifted to the first player's height. Once it is above
 * delimiter, its x jumps to delimiter's x.
 */
using UnityEngine;

public class RoamPointAdaptive : MonoBehaviour {
	void Start() {
		initPos=transform.position;
		}
	Vector3 initPos;
	public Transform delimiter;
	void Update() {
		if(Globals.paused)return;
		Platformer2D p=Platformer2D.list[0];
		Vector3 wantsPos=initPos;
		wantsPos.y=Mathf.Max(wantsPos.y,p.transform.position.y);
		if(wantsPos.y>delimiter.position.y)wantsPos.x=delimiter.position.x;
		transform.position=wantsPos;
		}
	}
