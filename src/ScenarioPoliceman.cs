/*
 * Plays the policeman cutscene as one coroutine. A zombie trap is set off on the officer, with the
 * zombie muted, blind and unable to flip. The zombie grabs the officer, swings him to its other
 * side and throws him. The officer falls with hand-stepped gravity while his gun is knocked free.
 * Then the camera shakes and the dialogue plays. Finally the player takes the gun (gun 1 is
 * unlocked), the zombie's settings are restored and the listed objects are switched on. Two
 * AudioSources are needed: the first for the impact and the second for the ending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScenarioPoliceman : MonoBehaviour {

	public ZombieTrap trap;
	public Sprite[] sprZombieThrow;
	public Sprite[] sprCopThrown;
	public Sprite[] sprBarbara;
	public Vector3 caughtOffset;
	public Vector3 initVelocity;
	public Rigidbody2D gun;
	public Vector2 gunForce;

	public float shakeAmp = 0.5f, shakeFrq = 4.0f, shakeDur = 0.75f;

	public GameObject[] activates;

	private void Start() {
		StartCoroutine("Progress");
	}

	private IEnumerator Progress() {
		AudioSource[] au = this.GetComponents<AudioSource>();
		Transform voice = this.transform.GetChild(0);

		Globals.ToggleGUI(false, false);
		Globals.ToggleCutscene(true);
		Globals.me.cutsceneArrow.SetActive(false);

		Transform btr = Platformer2D.list[0].transform;
		SpriteRenderer bspr = btr.GetComponent<SpriteRenderer>();

		bspr.sprite = this.sprBarbara[0];
		
		// Saves the zombie's moan volume so it can be restored at the end.
		GameObject zgo = this.trap.TriggerMe(this.transform);
		ZombieAI zai = zgo.GetComponent<ZombieAI>();
		float moanVol = zai.moanVol;
		zai.moanVol = 0.0f;
		zai.noFlipping = true;
		zai.blind = true;

		ZombieAnim zanim = zgo.GetComponent<ZombieAnim>();

		SpeechBubble.me.Say("Besides, I have yet to see a zombie harm a human.", voice);

		while (true) {
			if (SpeechBubble.WaitFor()) {
				break;
			}

			yield return null;
		}
		Globals.me.cutsceneArrow.SetActive(false);

		// The grab waits until the zombie has finished rushing.
		while (zanim.phase == ZombieAnim.Phase.RUSHING) {
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		zanim.enabled = false;
		SpriteRenderer zspr = zgo.GetComponent<SpriteRenderer>();
		zspr.sprite = this.sprZombieThrow[0];

		SpriteRenderer spr = this.GetComponent<SpriteRenderer>();
		spr.sprite = this.sprCopThrown[0];

		this.transform.position += this.caughtOffset;
		SpeechBubble.me.Say("Augh!", voice);

		yield return new WaitForSeconds(1.0f);
		zanim.FaceTowards(1.0f);
		// Mirrors the officer through the zombie's position. With the zombie at x 4 and the
		// officer at x 5, the officer moves to x 3.
		this.transform.position = zgo.transform.position - (this.transform.position - zgo.transform.position);
		spr.flipX = true;

		yield return new WaitForSeconds(1.0f);
		zspr.sprite = this.sprZombieThrow[1];
		spr.sprite = this.sprCopThrown[1];
		this.gun.gameObject.SetActive(true);
		this.gun.AddForce(this.gunForce, ForceMode2D.Impulse);
		SpeechBubble.me.Say("AUUUUUUUUGH!", voice);

		float timer = 0.0f;
		Vector3 velocity = this.initVelocity;
		Transform camView = CamFollow.me.transform;
		// The voice anchor is kept no lower than 4 units below the camera, so the speech stays in
		// view while the officer falls.
		float minY = camView.position.y - 4.0f;
		while (timer < 2.5f) {
			timer += Time.deltaTime;

			if (timer > 1.0f) {
				zspr.sprite = this.sprZombieThrow[2];
			}

			// Each frame the gun is left of the player, its velocity is zeroed.
			if (this.gun.position.x < btr.position.x) {
				this.gun.velocity = Vector2.zero;
			}

			// Integrates gravity by hand, because the officer is moved through his transform.
			velocity += Time.deltaTime * (Vector3)Physics2D.gravity;
			this.transform.position += velocity * Time.deltaTime;

			if (voice.position.y < minY) {
				Vector3 p = voice.position;
				p.y = minY;
				voice.position = p;
			}

			yield return null;
		}
		SpeechBubble.me.Say(string.Empty, voice);

		yield return new WaitForSeconds(1.0f);

		au[0].Play();
		timer = 0.0f;
		while (timer < this.shakeDur) {
			timer += Time.deltaTime;
			// A horizontal shake that fades to 0, where 6.28 is roughly 2π. With amplitude 0.5,
			// frequency 4 and duration 0.75, at t = 0.0625 the sine is 1 and the offset is about
			// 0.46.
			CamFollow.me.customOffset = Vector3.right * (Mathf.Lerp(this.shakeAmp, 0.0f, timer / this.shakeDur) * Mathf.Sin(6.28f * this.shakeFrq * timer));
			yield return null;
		}
		// Clears the offset so the camera settles back.
		CamFollow.me.customOffset = Vector3.zero;

		yield return new WaitForSeconds(1.5f);
		SpeechBubble.me.Say("I'M OKAY! I'M OKAY!", voice);

		while (true) {
			if (SpeechBubble.WaitFor()) {
				break;
			}

			yield return null;
		}
		SpeechBubble.me.Say("I'M GOING TO CALL AN AMBULANCE JUST TO BE SURE!", voice);

		while (true) {
			if (SpeechBubble.WaitFor()) {
				break;
			}

			yield return null;
		}
		SpeechBubble.me.Say("OW! OW! IT HURTS!", voice);

		while (true) {
			if (SpeechBubble.WaitFor()) {
				break;
			}

			yield return null;
		}
		Globals.me.cutsceneArrow.SetActive(false);


		SpeechBubble.me.Say(string.Empty, voice);

		yield return new WaitForSeconds(1.5f);
		bspr.sprite = this.sprBarbara[1];

		yield return new WaitForSeconds(0.75f);
		bspr.sprite = this.sprBarbara[2];

		SpeechBubble.me.Say("I'm just gonna borrow this...", btr);

		while (true) {
			if (SpeechBubble.WaitFor()) {
				break;
			}
			yield return null;
		}


		// The dropped gun is removed as the player takes it.
		Destroy(this.gun.gameObject);
		btr.GetComponent<PlayerAnim>().enabled = true;
		zanim.enabled = true;
		zai.blind = false;
		zai.noFlipping = false;
		// Un-blinds the zombie, lets it flip again and gives back its saved moan volume.
		zai.moanVol = moanVol;
		btr.GetComponent<Shooter>().gun = 1;
		Shooter.unlockedGuns = 1;

		au[1].Play();

		Globals.me.cutsceneArrow.SetActive(false);
		Globals.ToggleGUI(true, false);
		Globals.ToggleCutscene(false);
		
		if (SpeechBubble.me) {
			SpeechBubble.me.gameObject.SetActive(false);
		}
		for (int i = 0; i < this.activates.Length; i++) {
			if (this.activates[i]) {
				this.activates[i].SetActive(true);
			}
		}
	}

}
