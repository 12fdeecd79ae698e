/*
 * Drives the first level (scene 2) through the host in frame steps and checks what a player sees:
 * pausing by Escape or lost focus, the pause menu's buttons, fades around a KO, touch buttons on a
 * mobile start and canvas scaling. Each test starts from the fresh host the base class builds,
 * loads the scene with some settling frames, then alternates held keys or host commands with frame
 * counts before asserting. Many waits rely on the menu and fades finishing within about twenty to
 * seventy frames, so shortening those counts can fail a test.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Pause, transitions, touch controls and the canvas layout, in the first level.</summary>
public class CoreTests : GameTest
{
	/// <summary>
	/// Looked up by its clone name on every use, so it finds whichever pause menu the current scene
	/// spawned.
	/// </summary>
	static PauseMenu Menu => Find("PauseMenu(Clone)").GetComponent<PauseMenu>();
	static RectTransform Accordion => (RectTransform)Find("Accordion").transform;

	/// <summary>
	/// Pausing stops time, silences the ambience, plays the menu's first source and freezes the
	/// player against held arrows. Escape with the levels panel open closes only that panel and
	/// stays paused.
	/// </summary>
	[Fact]
	public void EscapePausesAndResumeUnpauses()
	{
		Load(2, 40);
		var ambience = Get<AudioSource>("Ambience");
		Frames(1, KeyCode.Escape);
		Frames(30);
		Assert.True(Globals.paused);
		Assert.Equal(0, Time.timeScale);
		Assert.False(ambience.isPlaying);
		Assert.True(Menu.GetComponents<AudioSource>()[0].isPlaying);
		// 240 is the height of the fully opened pause accordion, compared to three decimals after
		// 30 frames.
		Assert.Equal(240, Accordion.sizeDelta.y, 3);
		float x = Player.transform.position.x;
		Frames(10, KeyCode.RightArrow);
		Assert.Equal(x, Player.transform.position.x);

		Run("click Levels");
		Frames(2);
		Frames(1, KeyCode.Escape);
		Assert.False(Find("LevelsPanel").activeSelf);
		Assert.True(Globals.paused);

		// Resume does not unpause at once: two frames later the game is still paused while the
		// menu's second source plays, and only after 20 more does time run again with the jump
		// button selected.
		Run("click Resume");
		Frames(2);
		Assert.True(Globals.paused);
		Assert.True(Menu.GetComponents<AudioSource>()[1].isPlaying);
		Frames(20);
		Assert.False(Globals.paused);
		Assert.Equal(1, Time.timeScale);
		Assert.True(ambience.isPlaying);
		Assert.Equal(Find("TouchJump"), EventSystem.current.currentSelectedGameObject);
	}

	/// <summary>
	/// Losing focus pauses like Escape, but the menu's first sound must stay silent.
	/// </summary>
	[Fact]
	public void FocusLossPausesSilently()
	{
		Load(2, 40);
		Run("focus off");
		Frames(5);
		Assert.True(Globals.paused);
		Assert.False(Menu.GetComponents<AudioSource>()[0].isPlaying);
	}

	[Fact]
	public void RestartReloadsFromTheStartAndQuitReturnsToBoot()
	{
		// Starting from checkpoint 0 makes the later -1 prove that Restart reset the checkpoint
		// rather than keeping it.
		Globals.lastCheckPoint = 0;
		Load(2, 40);
		var first = Globals.me;
		Frames(1, KeyCode.Escape);
		Frames(20);
		Run("click Restart");
		// The first exit request wins.
		Globals.ExitTo(2);
		// 90 frames cover the restart's exit and reload; a new Globals instance shows the scene
		// really reloaded, with the player back at x 0.
		Frames(90);
		Assert.Equal(2, Scene);
		Assert.NotEqual(first, Globals.me);
		Assert.Equal(-1, Globals.lastCheckPoint);
		Assert.Equal(0, Player.transform.position.x);

		Frames(40);
		Frames(1, KeyCode.Escape);
		Frames(20);
		// Quit must end in scene 0; Until allows up to 120 frames for the exit.
		Run("click Quit");
		Until(() => Scene != 2, 120);
		Assert.Equal(0, Scene);
	}

	[Fact]
	public void FadeOutHidesTheGuiAndTheReloadAfterKOFadesInUpward()
	{
		Load(2, 40);
		var hud = Find("HUD");
		Assert.True(hud.activeSelf);
		// Setting hp to 0 causes a KO without any damage source.
		Player.hp = 0;
		Frames(160);
		// inProgress is negative while fading out and positive while fading in, which the checks
		// at each stage rely on.
		Assert.True(Transitions.inProgress < 0);
		Assert.False(hud.activeSelf);
		Frames(70);
		Assert.True(Transitions.inProgress > 0);
		Assert.Equal("wipeUp", Transitions.me.mask.sprite.name);
		Assert.Equal(Vector3.one, Transitions.me.mask.transform.localScale);
		Assert.False(Find("HUD").activeSelf);
		Frames(70);
		Assert.Equal(0, Transitions.inProgress);
		Assert.False(Transitions.me.mask.gameObject.activeSelf);
		Assert.True(Find("HUD").activeSelf);
		Assert.Equal(Platformer2D.hpMax, Player.hp);

		// Only the reload after a KO fades in: a later restart does not.
		var old = Globals.me;
		Frames(1, KeyCode.Escape);
		Frames(20);
		Run("click Restart");
		// Until returns false on timeout, so asserting it proves the restart produced a new
		// Globals.
		Assert.True(Until(() => Globals.me != old, 120));
		Frames(2);
		Assert.Equal(0, Transitions.inProgress);
		Assert.False(Transitions.me.mask.gameObject.activeSelf);
	}

	[Fact]
	public void EachFadeVariantMirrorsItsWipe()
	{
		Load(2);
		var mask = Transitions.me.mask;
		(Transitions.Type, Transitions.Variant, string, float, float)[] cases =
		{
			(Transitions.Type.FADEOUT, Transitions.Variant.DIR_RIGHT, "wipeRight", -1, 1),
			(Transitions.Type.FADEOUT, Transitions.Variant.DIR_UP, "wipeUp", 1, -1),
			(Transitions.Type.FADEIN, Transitions.Variant.DIR_LEFT, "wipeRight", -1, 1),
			(Transitions.Type.FADEIN, Transitions.Variant.DIR_DOWN, "wipeUp", 1, -1),
		};
		// Each fade picks one of two wipe sprites and mirrors it by the sign of the mask scale, so
		// a fade-out to the right uses wipeRight at (-1, 1, 1) and a fade-in downward uses wipeUp
		// at (1, -1, 1); fade-ins start at alpha cutoff 0 and fade-outs at 1.
		foreach (var (type, variant, sprite, x, y) in cases)
		{
			Transitions.StartFade(type, variant);
			Assert.Equal(sprite, mask.sprite.name);
			Assert.Equal(new Vector3(x, y, 1), mask.transform.localScale);
			Assert.Equal(type == Transitions.Type.FADEIN ? 0 : 1, mask.alphaCutoff);
		}
		// After 40 frames the last fade-in, which started at cutoff 0, has passed 0.4; a NONE
		// variant then leaves no transition in progress.
		Frames(40);
		Assert.True(mask.alphaCutoff > 0.4f);
		Transitions.StartFade(Transitions.Type.FADEOUT, Transitions.Variant.NONE);
		Assert.Equal(0, Transitions.inProgress);
	}

	[Fact]
	public void TouchButtonsRunJumpAndShowAsGunsUnlock()
	{
		// Restarts the host as mobile with this test's prefs file, replacing the desktop start
		// made by the base constructor.
		Host.Start(mobile: true, prefsFile: prefs);
		Frames(60);
		// A touch is a press: it opens the title menu.
		Run("touch 600");
		Assert.True(Find("MainMenu").activeSelf);
		Load(2, 40);
		Assert.True(Find("MobileHint").activeSelf);
		Assert.False(Find("KeyboardHint").activeSelf);
		Assert.False(Find("TouchShoot").activeSelf);
		float x = Player.transform.position.x;
		// A touch at x 70 runs her left; four touches give several frames of running.
		for (int i = 0; i < 4; i++) Run("touch 70");
		Frames(2);
		Assert.True(Player.transform.position.x < x);
		// A touch at x 1210 jumps, seen as upward velocity two frames later.
		Run("touch 1210");
		Frames(2);
		Assert.True(Player.velocity.y > 0);
		// Unlocking one gun shows the shoot button within a frame but not the switch button.
		Shooter.unlockedGuns = 1;
		Frames(1);
		Assert.True(Find("TouchShoot").activeSelf);
		Assert.False(Find("TouchSwitch").activeSelf);
		// With the press scaling turned off, the run buttons still run.
		Get<ControlsMobile>("Controls").pressScale = 0;
		x = Player.transform.position.x;
		for (int i = 0; i < 4; i++) Run("touch 70");
		Frames(2);
		Assert.True(Player.transform.position.x < x);
	}

	[Fact]
	public void TouchControlsHideOnADesktop()
	{
		// The base class starts a desktop host, so all touch controls and the mobile hint stay
		// hidden and the keyboard hint shows.
		Load(2, 40);
		foreach (var name in new[] { "TouchLeft", "TouchRight", "TouchJump", "TouchShoot", "TouchSwitch", "MobileHint" })
			Assert.False(Find(name).activeSelf);
		Assert.True(Find("KeyboardHint").activeSelf);
	}

	[Fact]
	public void CanvasScaleFollowsTheScreenInEachMatchMode()
	{
		Load(2, 2);
		var canvas = Get<Canvas>("Canvas");
		var scaler = Get<CustomCanvasScaler>("Canvas");
		// At the starting screen the scale is 1 and the canvas is 16:9 and 10 units high.
		Assert.Equal(1, canvas.scaleFactor, 3);
		Assert.Equal(new Vector2(10 * 16f / 9, 10), ((RectTransform)canvas.transform).sizeDelta);
		Assert.True(Get<Image>("BoxL").enabled);
		// Only the width changes, so the modes diverge: Expand gives 1 and Shrink 2, bracketing
		// the sqrt(2) of the default match mode.
		Screen.width = 2560;
		Frames(1);
		Assert.Equal(Mathf.Sqrt(2), canvas.scaleFactor, 3);
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
		Frames(1);
		Assert.Equal(1, canvas.scaleFactor, 3);
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Shrink;
		Frames(1);
		Assert.Equal(2, canvas.scaleFactor, 3);
	}

	[Fact]
	public void OpenTitleMenuTakesEscapeAndItsPanelsFollowTheirLayout()
	{
		// Runs in the boot scene the base class starts: Space opens the title menu, and five
		// frames in its accordion is still sliding, with the menu kept 20 taller than it.
		Frames(1);
		Frames(1, KeyCode.Space);
		Frames(5);
		var menu = (RectTransform)Find("MainMenu").transform;
		var accordion = (RectTransform)Find("MenuAccordion").transform;
		Assert.InRange(accordion.sizeDelta.y, 1, 279);
		Assert.Equal(accordion.sizeDelta.y + 20, menu.sizeDelta.y);
		var image = menu.GetComponent<Image>();
		var sprite = image.sprite;
		// Escape during the opening slide pauses over the title but leaves the menu opening.
		Frames(1, KeyCode.Escape);
		Frames(30);
		Assert.Equal(300, menu.sizeDelta.y);
		// Within 30 frames of resuming, the menu's image shows a different sprite.
		Run("click Resume");
		Frames(30);
		Assert.NotEqual(sprite, image.sprite);

		// Over 60 frames the levels menu slides down and its arrow is seen both enabled and
		// disabled, so it blinks; Escape then closes it without pausing or showing the pause menu.
		Run("click Levels");
		var levels = Find("LevelsMenu").transform;
		var arrow = Get<Image>("LevelsArrow");
		float y = levels.position.y;
		var blinks = new System.Collections.Generic.HashSet<bool>();
		for (int i = 0; i < 60; i++) { Frames(1); blinks.Add(arrow.enabled); }
		Assert.True(levels.position.y < y);
		Assert.Equal(2, blinks.Count);
		Frames(1, KeyCode.Escape);
		Assert.False(levels.gameObject.activeSelf);
		Assert.False(Globals.paused);
		Assert.False(Find("PauseMenu(Clone)").activeSelf);
	}
}
