/*
 * Lets Unity's physics move the body, and only corrects its velocity each fixed step. First every
 * elevator in Elevator.list checks this body. Then contacts below the body's centre with steep
 * enough upward normals are averaged into groundNormal. On ground, the velocity is set along that
 * slope from targetVelocity. In the air, only the fall speed is capped. While the body rides an
 * elevator, the elevator counts as flat ground.
 */
using UnityEngine;
using System.Collections.Generic;

public class BodyDynamic2D : MonoBehaviour {
	public static List<BodyDynamic2D> list = new List<BodyDynamic2D>();
	public const float minGroundNormalY = 0.5f;
	public float targetVelocity;
	public bool grounded;
	public const float maxFallVelocity = 15;
	protected Vector2 groundNormal;
	public Rigidbody2D rb2d;
	protected ContactPoint2D[] contactBuffer = new ContactPoint2D[16];
	protected const float minMoveDistanceSqr = 0.000001f;

	public Elevator onElevator;
	private float grav;

	public float yPrev;

	private void Start () {
		rb2d = GetComponent<Rigidbody2D> ();
		grav = rb2d.gravityScale;
		list.Add(this);
	}

	private void OnDestroy() {
		list.Remove(this);
	}

	private void FixedUpdate () {
		if(Globals.paused) return;

		foreach(Elevator elv in Elevator.list){
			elv.CheckDynamicBody(this);
		}

		yPrev = rb2d.position.y; // to prevent frame perfection

		int contactCount = rb2d.GetContacts(contactBuffer);
		int groundCount = 0;
		groundNormal = Vector3.zero;

		if(onElevator){
			float elvX = onElevator.transform.position.x;
			float x = transform.position.x;
			if(x < elvX + onElevator.xMin || 
			   x > elvX + onElevator.xMax){
				Vector2 v = rb2d.velocity;
				v.y = onElevator.velocity;
				rb2d.velocity = v;
				// Gravity scale is restored to the value read in Start when the body walks off the
				// elevator's span.
				rb2d.gravityScale = grav;
				onElevator = null;
			}
		}

		if(onElevator){
			groundCount = 1;
			groundNormal = Vector2.up;
		} else {
			for(int i=0; i<contactCount; i++){
				Vector2 normal = contactBuffer[i].normal;

				// Contacts must lie below the transform's centre, so contacts against the ceiling
				// or the sides never count as ground.
				if(contactBuffer[i].point.y < transform.position.y && normal.y > minGroundNormalY){
					groundNormal += normal;
					groundCount++;
				}
			}
		}

		if(groundCount == 0) {
			grounded = false;
			if(rb2d.velocity.y < -maxFallVelocity){
				Vector2 v = rb2d.velocity;
				v.y = -maxFallVelocity;
				rb2d.velocity = v;
			}
		} else {
			grounded = true;
			// The averaged normal is not re-normalised. Normals (0,1) and (0.6,0.8) give
			// (0.3,0.9), so the slope speed comes to about 0.95 × targetVelocity.
			groundNormal = groundNormal / groundCount;

			Vector2 v = new Vector2(groundNormal.y, -groundNormal.x) * targetVelocity;
			if(onElevator){
				// Vertical speed is chosen so that the body reaches one unit above the elevator's
				// position within a single step.
				v.y = (onElevator.transform.position.y - (transform.position.y - 1)) / Time.deltaTime;
			}
			rb2d.velocity = v;
		}
	}
}
