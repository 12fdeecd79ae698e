/*
 * Draws the player's hp as heart images and delays each change behind a blink animation. The
 * displayed count hp only takes the new value once blinkRemaining runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartsDisplay : MonoBehaviour
{
	public Platformer2D platformer;
	public Image[] heart;
	public Sprite[] sprHeart;
	int hp;

	public float blinkDurDmg=1.2f, blinkDurHeal=2;
	public float blinkPeriodDmg=0.3f, blinkPeriodHeal=0.5f;

	bool verifiedHp, petting;

	void Start()
	{
		hp=0;
		if(platformer) hp=platformer.hp;
	}

	float blinkRemaining;

	void Update()
	{
		if(Globals.paused) return;

		int hpToShow=0;
		bool confirmPetting=false;

		if(platformer)
		{
			//Refresh heart display
			if(!verifiedHp)
			{
				// Syncs the hearts on the first unpaused frame that has a platformer, without any
				// animation.
				Reset();
				verifiedHp=true;
			}
			
			hpToShow=platformer.hp;
			// True only on the frame petting goes from on to off. hpToShow is then not below hp,
			// so the heal blink plays even if hp did not change.
			confirmPetting = petting && !platformer.petting;
			petting=platformer.petting;
		}

		//Proceed with animation if needed
		if(hp == hpToShow && !confirmPetting && blinkRemaining <= 0) return;

		//Animate if losing or gaining hp
		if(hpToShow < hp)
		{
			//Start blink animation or dismiss
			if(blinkRemaining <= 0)
			{
				// The first frame of a change only arms the timer; the countdown starts next
				// frame.
				blinkRemaining=blinkDurDmg;
				return;
			}
			blinkRemaining -= Time.deltaTime;

			//Confirm to actually remove heart
			if(blinkRemaining <= 0)
			{
				hp=hpToShow;
				for(int i=0; i<heart.Length; i++)
				{
					heart[i].sprite = (i < hp)? sprHeart[0] : sprHeart[1];
				}
				return;
			}

			//Animate by blinking
			for(int i=0; i<heart.Length; i++)
			{
				// Slots between the new and old hp flash, taking sprite 0 during the first half of
				// each period. With period 0.3 and 1.0 left, 1.0%0.3=0.1 ≤ 0.15 shows sprite 0.
				bool valid=i < hp && (i < hpToShow || blinkRemaining % blinkPeriodDmg <= 0.5f * blinkPeriodDmg);
				heart[i].sprite = (valid) ? sprHeart[0] : sprHeart[1];
			}
		}
		else
		{
			//Start blink animation or dismiss
			if(blinkRemaining <= 0)
			{
				blinkRemaining=blinkDurHeal;
				return;
			}
			blinkRemaining -= Time.deltaTime;

			//Confirm to actually set hearts
			if(blinkRemaining <= 0)
			{
				hp=hpToShow;
				for(int i=0; i<heart.Length; i++)
				{
					heart[i].sprite = (i < hp)? sprHeart[0] : sprHeart[1];
				}
				return;
			}

			//Animate by blinking
			for(int i=0; i<heart.Length; i++)
			{
				bool useEmpty=i >= hpToShow;
				// Slots up to the new hp alternate between sprites 0 and 2, and the rest take
				// sprite 1.
				heart[i].sprite = (useEmpty) ? sprHeart[1] : (blinkRemaining % blinkPeriodHeal < 0.5f * blinkPeriodHeal) ? sprHeart[0] : sprHeart[2];
			}
		}
	}

	public void Reset()
	{
		// Also stops any blink in progress.
		blinkRemaining=0;
		if(platformer) hp=platformer.hp;
		for(int i=0; i<heart.Length; i++)
		{
			heart[i].sprite = (i < hp)? sprHeart[0] : sprHeart[1];
		}
	}
}
