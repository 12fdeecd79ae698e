/*
 * Plays the ending. It shows "thinking" sprites, then has each speaker say one line in turn and
 * start a background scroll. Captions are typed out one character at a time, and a key press
 * finishes the current one. After a final press it starts a fade-out, resets the checkpoint and
 * loads scene 0. Start must cache the original sprites and caption texts before the coroutine
 * clears them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class ScenarioOutro : MonoBehaviour {

	public Transform[] speakers;
	private SpriteRenderer[] rndrs;
	public Sprite[] thinking;
	private Sprite[] original;
	public string[] lines;
	public Text[] caption;
	private string[] captionText;
	public float[] delay;
	public float delayCharacter;

	/// <summary>
	/// lines and thinking need one entry per speaker, and delay needs one entry per caption.
	/// </summary>
	private void Start() {
		this.rndrs = new SpriteRenderer[this.speakers.Length];
		this.original = new Sprite[this.speakers.Length];
		for (int i = 0; i < this.speakers.Length; i++) {
			this.rndrs[i] = this.speakers[i].GetComponent<SpriteRenderer>();
			this.original[i] = this.rndrs[i].sprite;
		}

		this.captionText = new string[this.caption.Length];
		for (int i = 0; i < this.caption.Length; i++) {
			this.captionText[i] = this.caption[i].text;
		}

		StartCoroutine("Progress");
	}

	private IEnumerator Progress() {
		Globals.ToggleGUI(false, false);
		Globals.ToggleCutscene(true);
		Globals.me.cutsceneArrow.SetActive(false);

		yield return new WaitForSeconds(0.25f);
		for (int i = 0; i < this.speakers.Length; i++) {
			this.rndrs[i].sprite = this.thinking[i];
		}

		yield return new WaitForSeconds(1.4f);
		for (int i = 0; i < this.speakers.Length; i++) {
			this.rndrs[i].sprite = this.original[i];
		}

		GameObject[] speeches = new GameObject[this.speakers.Length];
       
		// A bubble is created for each speaker and kept in speeches, so all of them can be hidden
		// together after the last line.
		for (int i = 0; i < this.speakers.Length; i++) {
			speeches[i] = Instantiate(Globals.me.speechBubblePrefab);
			SpeechBubble.me.Say(this.lines[i], this.speakers[i].GetChild(0));

			while (true) {
				if (SpeechBubble.WaitFor()) {
					break;
				}

				yield return null;
			}
		}

		Globals.me.cutsceneArrow.SetActive(false);


		for (int i = 0; i < this.speakers.Length; i++) {
			speeches[i].SetActive(false);
		}

		
		this.GetComponent<BgScrollDown>().enabled = true;
		KeyWatcher watcher = this.GetComponent<KeyWatcher>();
        	
		for (int i = 0; i < this.caption.Length; i++) {
			yield return new WaitForSeconds(this.delay[i]);
            
			this.caption[i].text = string.Empty;
			this.caption[i].transform.parent.gameObject.SetActive(true);
			// Waiting one frame before clearing gotPress means a press made before this caption
			// appeared does not skip it.
			yield return null;
			watcher.gotPress = false;

			// Shows prefixes of growing length. "Hello" appears as "H", "He" and so on, one every
			// delayCharacter, so it takes about 5 delayCharacter.
			for (int j = 1; j <= this.captionText[i].Length; j++) {
				if (watcher.gotPress) {
					// Jumping j to the end shows the full text on this pass, and the loop then
					// exits.
					j = this.captionText[i].Length;
					this.caption[i].transform.parent.GetComponent<CaptionExpander>().ExpandNow();
					watcher.gotPress = false;
				}

				this.caption[i].text = this.captionText[i].Substring(0, j);
				yield return new WaitForSeconds(this.delayCharacter);
			}
		}
		Globals.me.cutsceneArrow.SetActive(true);
		yield return null;
		watcher.gotPress = false;

		while (true) {
			if (watcher.gotPress) {
				break;
			}
			yield return null;
		}
		Globals.me.cutsceneArrow.SetActive(false);
		CaptionExpander.goFast = true;
		yield return new WaitForSeconds(0.8f);
		Globals.ToggleCutscene(false);
		Transitions.StartFade(Transitions.Type.FADEOUT, Transitions.Variant.DIR_LEFT);

		// Waits a frame after starting the fade before polling Transitions.inProgress.
		yield return null;

		while (Transitions.inProgress != 0.0f) {
			yield return null;
		}

		// Clears the checkpoint so that loading scene 0 starts fresh.
		Globals.lastCheckPoint = -1;
		SceneManager.LoadScene(0);
	}

}
