/*
 * One cutscene step, chosen by phase and run as a coroutine from Start. The step hides the GUI,
 * turns cutscene mode on and changes the music as set. It then runs the step for phase 0, 1, 4, 5,
 * 6 or 7, and any other value runs only the shared opening and closing. At the end it restores the
 * GUI, ends the cutscene, enables the listed components and disables itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScenarioBossEnd : MonoBehaviour {
	void Start() {
		StartCoroutine("Progress");
		}
	bool isPaused;
	public BossDoctor boss;
	public int phase;
	public MonoBehaviour[] enables;	//Components to enable once this scenario is completed
	public ZombieDoor syvabexDoor;
	public Sprite[] sprSyvabex;
	public Transform syvabexVoice;
	public Transform timemachine;
	public float pitchMin=0.5f;
	public float pitchUpDur=1;
	public GameObject[] doctorAnims;
	public Elevator elevator;
	public bool stopMusic=false;
	public AudioClip changeMusic=null;
	IEnumerator Progress() {
		Globals.ToggleGUI(false);
		Globals.ToggleCutscene(true);
		if(changeMusic)Music.FadeToClip(changeMusic);
		else if(stopMusic)Music.FadeToClip(null);
		Globals.me.cutsceneArrow.SetActive(false);
		if(phase==0) {
			boss.ShieldOff();
			yield return new WaitForSeconds(1.75f);
			}
		else if(phase==1) {
			syvabexDoor.delta=1;
			CamFollow.me.follow.Add(syvabexDoor.mockup[0].transform);
			while(syvabexDoor.spawns[0]==null)yield return null;
			CamFollow.me.follow.Remove(syvabexDoor.mockup[0].transform);
			Transform syvabex=syvabexDoor.spawns[0].transform;
			CamFollow.me.follow.Add(syvabex);
			syvabex.GetComponent<SpriteRenderer>().sprite=sprSyvabex[0];
			Body2D body=syvabex.GetComponent<Body2D>();
			yield return null;
			while(!body.grounded)yield return null;
			CamFollow.me.follow.Remove(syvabex);
			// With a voice object set, the spawned body is swapped for it at the same position.
			if(syvabexVoice) {
				syvabexVoice.position=syvabex.position;
				syvabexVoice.gameObject.SetActive(true);
				syvabex.gameObject.SetActive(false);
				}
			}
		else if(phase==4) {
			timemachine.GetComponents<PropAnim>()[0].enabled=true;
			AudioSource au=timemachine.GetComponent<AudioSource>();
			au.Play();
			au.pitch=pitchMin;
			// Pitch ramps from pitchMin to 1 at 1/pitchUpDur per second. Example: 0.5 to 1 with
			// pitchUpDur 1 takes 0.5 s. While the game is paused, the audio pauses and the ramp
			// holds.
			while(au.pitch<1) {
				if(isPaused!=Globals.paused) {
					isPaused=Globals.paused;
					if(isPaused)au.Pause();
					else au.UnPause();
					}
				if(!isPaused)
					au.pitch=Mathf.MoveTowards(au.pitch,1,Time.deltaTime/pitchUpDur);
				yield return null;
				}
			}
		else if(phase==5) {
			yield return new WaitForSeconds(0.75f);
			PropAnim[] c=timemachine.GetComponents<PropAnim>();
			c[0].enabled=false;
			c[1].enabled=true;
			AudioSource au=timemachine.GetComponent<AudioSource>();
			// The same ramp in reverse, down to pitchMin, before stopping the sound.
			while(au.pitch>pitchMin) {
				if(isPaused!=Globals.paused) {
					isPaused=Globals.paused;
					if(isPaused)au.Pause();
					else au.UnPause();
					}
				if(!isPaused)
					au.pitch=Mathf.MoveTowards(au.pitch,pitchMin,Time.deltaTime/pitchUpDur);
				yield return null;
				}
			au.Stop();
			}
		else if(phase==6) {
			elevator.Trigger(0);
			CamFollow.me.follow.Clear();
			}
		else if(phase==7) {
			Transitions.StartFade(Transitions.Type.FADEOUT,Transitions.Variant.DIR_RIGHT);
			yield return null;
			while(Transitions.inProgress!=0)yield return null;
			Globals.lastCheckPoint=-1;
			int iNext=SceneManager.GetActiveScene().buildIndex+1;
			// With no next scene in the build, the code falls through to the shared closing.
			if(iNext<SceneManager.sceneCountInBuildSettings)SceneManager.LoadScene(iNext);
			}
		Globals.me.cutsceneArrow.SetActive(false);
		Globals.ToggleGUI(true);
		Globals.ToggleCutscene(false);
		if(SpeechBubble.me)SpeechBubble.me.gameObject.SetActive(false);
		// Components listed in enables turn on only after the chosen step has finished.
		foreach(var c in enables)c.enabled=true;
		enabled=false;
		yield break;
		}
	}
