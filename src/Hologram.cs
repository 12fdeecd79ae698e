using UnityEngine;

public class Hologram : MonoBehaviour
{
	public Vector3 refScale=new Vector3(1.25f, 1, 1);
	public Sprite[] sprBeam, sprBeamSteady;
	public float speedBeam=10, speedBeamSteady=5, speedEmerge=10;
	public AnimationCurve gramScaleCurve;
	public float gramScaleDelayXY=0.2f, gramScaleDelayPerGram=0.5f;
	public float gramScaleSpeed=4;
	public Color[] gramColors;
	public float gramColorFrq=1;
	float timer, gramTimer, gramColorTimer;
	public float progress=1;
	int phase=0;
	public AudioClip auShrink;
	AudioSource au;
	bool isPaused=false;

	SpriteRenderer rndr;

	Transform[] gramTr;
	SpriteRenderer[] gramRndr;

	void Start()
	{
		au=GetComponent<AudioSource>();
		rndr=GetComponent<SpriteRenderer>();

		//Retrieve orphaned grams
		gramTr=new Transform[transform.childCount];
		gramRndr=new SpriteRenderer[gramTr.Length];
		for(int i=0; i<gramTr.Length; i++)
		{
			gramTr[i]=transform.GetChild(i);
			gramRndr[i]=gramTr[i].GetComponent<SpriteRenderer>();
		}
		for(int i=0; i<gramTr.Length; i++)
		{
			// Grams are unparented so later scaling of the beam leaves them alone. They start
			// invisible at scale zero.
			gramTr[i].SetParent(null, true);
			gramTr[i].localScale=Vector3.zero;
		}

		rndr.sprite=sprBeam[0];
	}

	void Update()
	{
		//Toggle audio on pause
		if(isPaused != Globals.paused)
		{
			isPaused=Globals.paused;
			if(isPaused) au.Pause();
			else au.UnPause();
		}

		if(Globals.paused) return;

		// progress is the direction: 1 plays forward through phases 0, 1 and 2, and -1 from
		// Collapse plays backward down to Destroy.
		if(phase == 0) //Emerge phase
		{
			//Scale thin -> thick -> normal
			timer += Time.deltaTime * speedEmerge * progress;
			//Advance
			if(progress>0 && timer > 1)
			{
				transform.localScale=refScale;
				timer=0;
				phase=1;
			}
			//Promote destroy
			else if(progress<0 && timer < 0)
			{
				Destroy(gameObject);
				//Nevermind below since no longer exists
			}
			else
			{
				Vector3 scale=refScale;
				scale.y=timer;
				transform.localScale=scale;
			}
		}
		else if(phase == 1) //Beam open and close phase
		{
			//Open and close beam
			timer += Time.deltaTime * speedBeam * progress;
			//Advance
			if(progress>0 && timer >= sprBeam.Length)
			{
				timer=0;
				phase=2;
			}
			//Demote back to emerge phase
			else if(progress<0 && timer < 0)
			{
				timer=1;
				phase=0;
				rndr.sprite=sprBeam[0];
			}
			else rndr.sprite = sprBeam[(int)timer];
		}
		else //Steady beam and grams phase
		{
			//Steady beam pulsing
			timer = (timer + Time.deltaTime * speedBeamSteady) % sprBeamSteady.Length;
			rndr.sprite = sprBeamSteady[(int)timer];

			//Grams (useless if gramScaleCurve defaults)
			float prevGramTimer=gramTimer;
			gramTimer += Time.deltaTime * gramScaleSpeed * progress;
			//Ensure end
			float ideal=1 + gramScaleDelayXY + gramScaleDelayPerGram * (gramTr.Length-1);
			if(progress>0 && gramTimer > ideal)
			{
				//Progress no longer needed
				progress=0;
				//Ensure grams animations finish
				gramTimer=ideal;
			}
			else if(progress<0 && gramTimer < 0)
			{
				//Demote back to beam phase
				phase=1;
				// Resuming phase 1 at the last frame makes the beam close in reverse.
				timer=sprBeam.Length;
				gramTimer=0;
			}
			if(prevGramTimer != gramTimer)
			{
				float delay=0;
				foreach(Transform gram in gramTr)
				{
					Vector3 scale=gram.localScale;
					scale.x=gramScaleCurve.Evaluate(Mathf.Clamp01(gramTimer - delay));
					scale.y=gramScaleCurve.Evaluate(Mathf.Clamp01(gramTimer - delay - gramScaleDelayXY));
					gram.localScale=scale;
					delay += gramScaleDelayPerGram;
				}
			}
			
			gramColorTimer += Time.deltaTime * gramColorFrq;
			// The gram colour ping-pongs between the first two gramColors, which must both exist.
			Color newColor=Color.Lerp(gramColors[0], gramColors[1], Mathf.PingPong(gramColorTimer, 1));
			foreach(SpriteRenderer gram in gramRndr)
			{
				if(gram!=null) gram.color=newColor;
			}
		}
	}

	public void Collapse()
	{
		if(progress<0) return;
		progress=-1; //Use -1 instead of 0, for demote
		au.clip=auShrink;
		au.Play();
	}
}
