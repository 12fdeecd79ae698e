/*
 * Keeps one persistent music player and swaps clips through a fade-out handled in Update.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
	public static Music me;
	AudioSource au;

	//Change settings via Playerprefs
	static float maxVol=1;
	public static float Volume {
		get { return maxVol; }
		set {
			maxVol = value;
			// During a fade only maxVol changes, and the new value is applied once the fade
			// completes.
			if(me && !fading) me.au.volume = value;
		}
	}

	//Fader
	public static bool fading=false;
	public static float fadeSpeed=1;
	public static AudioClip changeClip=null;

	void Awake()
	{
		if(me)
		{
			// Only the duplicate component is removed; its GameObject stays.
			Destroy(this);
			return;
		}

		me=this;
		DontDestroyOnLoad(gameObject);
		au=GetComponent<AudioSource>();

		maxVol=Mathf.Clamp01(PlayerPrefs.GetFloat("musicVol", 1));
		au.volume=maxVol;

		if(au.clip) au.Play();
	}

	void Update()
	{
		if(fading)
		{
			// Requesting the clip already playing cancels the fade without changing anything.
			if(au.clip == changeClip)
			{
				fading=false;
				changeClip=null;
				return;
			}

			// Each second removes fadeSpeed times maxVol, so a fade lasts 1/fadeSpeed seconds at
			// any volume. Unscaled time keeps it running when timeScale is 0.
			au.volume = Mathf.Clamp01(au.volume - (Time.unscaledDeltaTime*fadeSpeed*maxVol));
			if(au.volume == 0 || au.clip == null)
			{
				fading=false;
				au.Stop();
				au.clip = changeClip;
				changeClip=null;
				au.volume=maxVol;
				if(au.clip) au.Play();
			}
		}
	}

	public static void FadeToClip (AudioClip clip)
	{
		changeClip=clip;
		fading=true;
	}
}
