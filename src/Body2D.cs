/*
 * Moves a Rigidbody2D by hand with shape casts instead of physics forces. Each fixed step has two
 * passes: a horizontal pass along the ground slope, with a downward snap to stay on downhill
 * ground, and then a vertical pass for gravity, jumps or riding an elevator. Movement runs the
 * cast for both passes and sets grounded, groundNormal and parts of velocity as it goes, so
 * FixedUpdate reads those fields between calls. bList holds every live instance from Start until
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class Body2D : MonoBehaviour {
	public static List<Body2D> bList = new List<Body2D>();
	public float minGroundNormalY = 0.65f;
	public float gravityModifier = 1f;
	public float collisionFriction = 0.85f;
	public float maxJumpVelocity = 8f;
	public float maxFallVelocity = 12f;
	public float minPushOff = 1f;

	public float targetVelocity;
	public bool grounded;
	public Vector2 velocity;
	public bool freeze;
	protected Vector2 groundNormal;
	public Rigidbody2D rb2d;
	protected RaycastHit2D[] hitBuffer = new RaycastHit2D[16];
	protected ContactFilter2D contactFilter;
	protected const float minMoveDistanceSqr = 0.000001f;
	protected const float shellRadius = 0.01f;

	public Elevator onElevator;
	public float yPrev;

	protected virtual void Start () {
		rb2d = GetComponent<Rigidbody2D> ();
		contactFilter.useTriggers = false;
		contactFilter.SetLayerMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
		contactFilter.useLayerMask = true;
		bList.Add(this);
	}

	protected virtual void OnDestroy() {
		bList.Remove(this);
	}

	void FixedUpdate(){
		if(Globals.paused) return;
		yPrev = transform.position.y; // to prevent frame perfection
		if(freeze) return;

		velocity.x = targetVelocity;
		Vector2 movementPlane = Vector2.right;
		// The movement direction is the ground normal turned clockwise, so positive speed always
		// walks right along the slope. A flat normal (0,1) gives (1,0).
		if(grounded) movementPlane = new Vector2(groundNormal.y, -groundNormal.x);

		// This is the vertical speed that comes from walking the slope, and the speed caps below
		// include it. With normal (0.6,0.8) and velocity.x 5, del_y is -3, so the fall cap allows
		// velocity.y no lower than -12+3 = -9.
		float del_y = movementPlane.y * velocity.x;

		bool wasGrounded = grounded;
		// Cleared here so that only the casts in this step can mark the body as grounded.
		grounded = false;

		Vector2 move = movementPlane * (velocity.x * Time.deltaTime);

		Movement(move, false);

		// After walking off a crest or a slope edge, the body tries to drop by the larger part of
		// the step. If no ground is found, the position goes back, so the body follows downhill
		// slopes but still falls off real ledges. Velocity is restored because Movement may have
		// changed it.
		if(wasGrounded && !grounded && move.x != 0){
			Vector2 posSnap = rb2d.position;
			Vector2 velSnap = velocity;

			move = Vector2.down * Mathf.Max(Mathf.Abs(move.x), Mathf.Abs(move.y));
			Movement(move, true);

			if(!grounded) rb2d.position = posSnap;
			velocity = velSnap;
		}
		if(!grounded) velocity += gravityModifier * Time.deltaTime * Physics2D.gravity;

		if(velocity.y + del_y < -maxFallVelocity){
			velocity.y = -maxFallVelocity - del_y;
		} else if(velocity.y + del_y > maxJumpVelocity){
			velocity.y = maxJumpVelocity - del_y;
		}

		// The body leaves the elevator if it moves up faster than the elevator, as in a jump, or
		// if its x lies outside the elevator's xMin..xMax span. Walking off the span passes the
		// elevator's speed on to the body.
		if(onElevator){
			if(velocity.y > Mathf.Max(0f, onElevator.velocity)){
				onElevator = null;
			} else {
				float elvX = onElevator.transform.position.x;
				float x = rb2d.position.x;
				if(x < elvX + onElevator.xMin || 
				   x > elvX + onElevator.xMax){
					velocity.y = onElevator.velocity;
					onElevator = null;
				}
			}
		}

		if(onElevator){
			// Rides one unit above the elevator's position, and the move still goes through the
			// collision cast.
			move = Vector2.up * (onElevator.transform.position.y - (rb2d.position.y - 1f));
			Movement(move, true);
			grounded = true;
			groundNormal = Vector2.up;
		} else {
			move = Vector2.up * velocity.y * Time.deltaTime;
			Movement(move, true);
		}
	}

	/// <summary>
	/// Casts the body along move and then moves it only as far as the nearest hit allows. While
	/// doing so it marks the body grounded on floor contacts and clears horizontal or downward
	/// speed that runs into a surface.
	/// </summary>
	void Movement(Vector2 move, bool yMovement){
		float distance = move.sqrMagnitude;

		if(distance < minMoveDistanceSqr) return;

		distance = Mathf.Sqrt(distance);

		float maxCos = 0f;
		float totPushOffRight = 0;

		// The cast reaches shellRadius past the move, and each hit shortens the step to its
		// distance minus shellRadius. This keeps a small gap so the next cast does not start
		// inside a surface.
		int count = rb2d.Cast(move, contactFilter, hitBuffer, distance + shellRadius);
		for(int i=0; i<count; i++){
			Vector2 curNormal = hitBuffer[i].normal;
			// Contacts whose normal y is above minGroundNormalY count as ground, and the flattest
			// one becomes groundNormal.
			if(curNormal.y > minGroundNormalY){
				grounded = true;
				velocity.y = Mathf.Max(0, velocity.y);
				if(curNormal.y > maxCos) {
					groundNormal = curNormal;
					maxCos = curNormal.y;
				}
			} else if(yMovement){
				// During vertical moves, the horizontal parts of the wall and steep-slope normals
				// are added up for the push-off below.
				totPushOffRight += curNormal.x;
			}

			if(!yMovement && curNormal.y == 0) velocity.x = 0;

			float modifiedDist = hitBuffer[i].distance - shellRadius;
			distance = modifiedDist < distance ? modifiedDist : distance;
		}

		Vector2 cleared = move.normalized * distance;
		if(yMovement && !grounded && Mathf.Abs(distance) < shellRadius && totPushOffRight != 0){
			// If an airborne vertical move is blocked by non-ground surfaces, the body is nudged
			// sideways at minPushOff per second toward the summed normals, so it slides off
			// corners instead of staying wedged.
			cleared += minPushOff * Time.deltaTime * Mathf.Sign(totPushOffRight) * Vector2.right;
		}
		rb2d.position = rb2d.position + cleared;
	}
}
