/*
 * Drives a pause panel that grows and shrinks by scaling a RectTransform's height, plus its
 * submenus, scene-exit buttons and music volume. OnEnable closes every submenu and sets
 * accordionDelta to 1. Update then moves accordionPhase with unscaled time, so the panel still
 * animates when Time.timeScale is zero. Reaching phase 0 on the way down asks PauseHandler to
 * unpause. Awake must run before OnEnable, because OnEnable reads subsActive and accordionInit.
 * Update also polls each submenu's activeSelf to restore focus and lock buttons when a submenu
 * opens or closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour {
	void Awake() {
		subsActive=new bool[submenus.Length];
		for(int i=0;i<submenus.Length;i++)subsActive[i]=submenus[i].activeSelf;
		// The panel's full authored size; its height is later scaled by accordionPhase from 0 to
		// 1.
		if(accordion)accordionInit=accordion.sizeDelta;
		au=GetComponents<AudioSource>();
		}
	void Start(){
		if(initFocus)initFocus.Select();
		UpdateMusicVolText();
		}
	public float accordionDelta=1;
	public bool canClose=true;
	void Update() {
		// While canClose is false, any request to collapse is cancelled here before it can move
		// the panel.
		if(!canClose && accordionDelta<0)accordionDelta=0;
		// The sounds play only on a change of accordionDelta: au[0] when opening, au[1] when
		// closing.
		if(deltaprev!=accordionDelta){
			deltaprev=accordionDelta;
			if(accordionDelta>0 && au.Length>0 && au[0]){
				if(!launchSilent)au[0].Play();
				// launchSilent mutes only the first opening and then clears itself.
				launchSilent=false;
				}
			else if(accordionDelta<0 && au.Length>1 && au[1])au[1].Play();
			}
		if(accordion && accordionDelta!=0){
			// Example: speedExpand 4, delta 1 and a 0.05 s frame add 0.2 per frame, so the panel
			// opens fully in 0.25 s.
			accordionPhase+=Time.unscaledDeltaTime*accordionDelta*(accordionDelta>0? accordionSpeedExpand:accordionSpeedCollapse);
			if(accordionPhase>1){
				accordionPhase=1;
				accordionDelta=0;
				}
			else if(accordionPhase<0){
				accordionPhase=0;
				// accordionDelta stays at -1, so this branch runs again on each later frame while
				// the component is enabled.
				Globals.me.GetComponent<PauseHandler>().Pause(false);
				}
			accordion.sizeDelta=new Vector2(accordionInit.x,accordionInit.y*accordionPhase);
			}
		// Submenus are opened elsewhere, so their state changes are found by comparing against the
		// copy in subsActive.
		for(int i=0;i<submenus.Length;i++)if(subsActive[i]!=submenus[i].activeSelf){
			subsActive[i]=submenus[i].activeSelf;
			if(!subsActive[i])initFocus.Select();
			foreach(var button in hideIfSubmenuOpen)button.interactable=!subsActive[i];
			}
		}
	void OnEnable(){
		if(accordion){
			accordionDelta=1;
			accordionPhase=0;
			accordion.sizeDelta=new Vector2(accordionInit.x,0);
			}
		foreach(var sub in submenus)sub.SetActive(false);
		// Resyncing after the forced closes stops Update from treating them as user changes.
		for(int i=0;i<submenus.Length;i++)subsActive[i]=submenus[i].activeSelf;
		if(initFocus)initFocus.Select();
		}
	public Selectable initFocus;
	public GameObject[] submenus;
	bool[] subsActive;
	public RectTransform accordion;
	public float accordionSpeedExpand;
	public float accordionSpeedCollapse;
	float deltaprev=0,accordionPhase=0;
	Vector2 accordionInit;
	AudioSource[] au;
	public bool launchSilent=false;
	public void CallExitSub() {
		ExitSub();
		}
	/// <summary>
	/// Closes at most one open submenu and returns true; with none open it starts collapsing a
	/// panel that can close and returns false.
	/// </summary>
	public bool ExitSub(){
		// Only the first active submenu in array order is closed per call.
		foreach(var sub in submenus)if(sub.activeSelf){
			sub.SetActive(false);
			return true;
			}
		if(canClose)accordionDelta=-1;
		return false;
		}
	public void Unpause() {
		foreach(var sub in submenus)if(sub.activeSelf)sub.SetActive(false);
		// Unlike ExitSub, this ignores canClose. Update still zeroes a collapse if canClose is
		// false.
		accordionDelta=-1;
		}
	public void Restart(){
		Globals.ExitTo(1);
		}
	public void Quit(){
		Globals.ExitTo(2);
		}
	public void GotoLevel(int level) {
		Globals.me.exitToLevel=level;
		Globals.ExitTo(3);
		}
	public void ForceClose(){
		// canClose is set first so that Update's guard does not cancel the collapse.
		canClose=true;
		accordionDelta=-1;
		foreach(var sub in submenus)if(sub.activeSelf)sub.SetActive(false);
		}
	public void ClickSound(float pitch) {
		Globals.me.ClickSound(pitch);
		}
		
	public Button[] hideIfSubmenuOpen;
	public Text musicVolText;
	public void MusicDown() {
		// Steps are 0.1, clamped to 0..1. Example: from 0.95, MusicUp gives 1.0, shown as "100%".
		Music.Volume=Mathf.Clamp01(Music.Volume-0.1f);
		UpdateMusicVolText();
		}
	public void MusicUp() {
		Music.Volume=Mathf.Clamp01(Music.Volume+0.1f);
		UpdateMusicVolText();
		}
	public void UpdateMusicVolText(){
		// The volume is saved on every call, including the one from Start.
		PlayerPrefs.SetFloat("musicVol",Music.Volume);
		if(!musicVolText)return;
		musicVolText.text=Mathf.RoundToInt(Music.Volume*100).ToString()+"%";
		}
	}
