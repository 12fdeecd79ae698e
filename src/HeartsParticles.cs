/*
 * Keeps a fixed pool of prtCount particles, built in Start, that Burst reuses every time.
 */
using UnityEngine;

//Animates small floating hearts expanding outwards from player on healing
public class HeartsParticles : MonoBehaviour
{
	//Singleton
	public static HeartsParticles me;

	//Settings (customise in Inspector)
	public int prtCount=16;
	public float lifetimeMin=0.7f, lifetimeMax=1.2f;
	public float emitRadius=1;

	public GameObject prefab;
	Transform[] items;
	float[] lifetimes;
	public Sprite[] sprites;
	public float spriteBias;
	public Vector3 velocity;

	void Start()
	{
		me=this;

		items=new Transform[prtCount];
		for(int i=0; i<prtCount; i++)
		{
			GameObject go=Instantiate(prefab, transform);
			items[i]=go.transform;
			go.SetActive(false);
		}
		lifetimes=new float[prtCount];
	}

	void Update()
	{
		if(Globals.paused) return;

		// Inactive particles still move and count down; only their visibility changes.
		for(int i=0; i<me.prtCount; i++)
		{
			items[i].position += velocity * Time.deltaTime;
			lifetimes[i] -= Time.deltaTime;
			if(lifetimes[i] < 0) items[i].gameObject.SetActive(false);
		}
	}

	public static void Burst(Vector2 pos)
	{
		for(int i=0; i<me.prtCount; i++)
		{
			Transform tr=me.items[i];
			// spriteBias is the chance of picking sprite 0, otherwise sprite 1.
			tr.GetComponent<SpriteRenderer>().sprite = me.sprites[Random.value < me.spriteBias ? 0 : 1];
			tr.position=pos + Random.insideUnitCircle * me.emitRadius;
			// Each burst restarts all prtCount particles at once, cutting short any burst still
			// running.
			me.lifetimes[i]=Random.Range(me.lifetimeMin, me.lifetimeMax);
			tr.gameObject.SetActive(true);
		}
	}
}
