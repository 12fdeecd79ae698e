/*
 * Deactivates its object when every platformer is farther than range.
 */
using UnityEngine;

public class HideAtDist : MonoBehaviour
{
	public float range=8;
	public bool onlyOnExit;
	bool isIn;

	void Update()
	{
		if(Globals.paused) return;
		int n=Platformer2D.list.Count;
		if(n == 0) return;

		float minDistSqr=0;

		//Get distance to nearest platformer
		for(int i=0; i<n; i++)
		{
			float dist=(Platformer2D.list[i].transform.position - transform.position).sqrMagnitude;
			if(i == 0 || dist < minDistSqr) minDistSqr = dist;
		}

		// range is compared with a squared distance, so 8 means about 2.83 units. With onlyOnExit
		// set, the object hides only after having once been in range.
		if(minDistSqr > range)
		{
			if(isIn || !onlyOnExit) gameObject.SetActive(false);
		}
		else isIn=true;
	}
}
