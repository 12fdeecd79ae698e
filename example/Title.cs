using UnityEngine;
using UnityEngine.UI;

/// <summary>Scene 1: the title letters, the wavy subtitle, the prompt and the main menu it opens.</summary>
public static class Title
{
	public static void Build()
	{
		var lv = Common.Scene("musicTitle");

		// Even letters flash white under a mask, odd ones rise from black; all stretch in on Y.
		var flash = Kit.Obj("TitleFlash", null, -3, 2).Add<TitleFlash>();
		for (int i = 0; i < 6; i++)
		{
			var letter = Kit.Obj("Letter" + i, flash.transform, i * 1.2f, 0);
			if (i % 2 == 0)
			{
				letter.Sprite("letter" + i);
				letter.Add<SpriteMask>();
				Kit.Obj("Flash", letter.transform).Sprite("letterFlash");
			}
			else letter.Sprite("letter" + i, false);
		}
		flash.fadeDur = 0.5f;
		flash.delayInit = 0.5f;
		flash.delayPerChild = 0.25f;
		flash.affectScaleY = true;
		flash.curveScaleY = Kit.Curve(0, 0, 0.5f, 1.3f, 1, 1);

		var wavy = Kit.Obj("WavyText", null, 0, 0).Add<WavyFX>();
		wavy.transforms = new Transform[8];
		for (int i = 0; i < 8; i++)
		{
			var c = Kit.Obj("Wave" + i, wavy.transform, -2.8f + i * 0.8f, 0);
			c.Sprite("wave" + i);
			wavy.transforms[i] = c.transform;
		}
		wavy.scrollOffset = new Vector3(0, 0.2f, 0);
		wavy.scrollPeriod = 1;
		wavy.curve = Kit.Curve(0, 0, 0.25f, 1, 0.75f, -1, 1, 0);
		wavy.expandDur = 1;
		wavy.expandCurve = Kit.Curve(0, 0, 1, 1);

		var ui = lv.canvas.transform;
		var menu = MainMenu(ui);
		lv.pause.pauseInterceptors = new[] { menu };

		var prompt = Kit.UI("TitlePrompt", ui, 0, -200, 400, 60).Add<TitlePrompt>();
		prompt.gameObject.Audio("sfxStart");
		prompt.toActivate = Kit.UI("PressKey", prompt.transform, 0, 0, 400, 60, false);
		prompt.toBlink = prompt.toActivate.Add<Text>();
		prompt.toBlink.text = "Press any key";
		prompt.activateDelay = 2.5f;
		prompt.blinkPeriod = 1;
		prompt.activateOnPress = menu.gameObject;
		prompt.matchTransform = Kit.UI("PromptTarget", ui, 0, 300, 400, 60).transform;
		prompt.matchTransform.localScale = new Vector3(0.6f, 0.6f, 1);
		prompt.matchDur = 0.5f;
	}

	/// <summary>The main menu: a panel that never closes, its levels submenu and a key rebinding slot.</summary>
	static PauseMenu MainMenu(Transform ui)
	{
		var go = Kit.UI("MainMenu", ui, 0, -60, 320, 300, false);
		var pm = go.Add<PauseMenu>();
		var keys = go.Add<KeyConfig>();
		go.Audio("sfxMenuOpen");
		go.Audio("sfxMenuClose");
		go.Add<Image>();
		var acc = Kit.UI("MenuAccordion", go.transform, 0, 0, 300, 280);
		var fit = go.Add<LayoutMatchHeight>();
		fit.matchRtr = (RectTransform)acc.transform;
		fit.padding = 20;
		var frame = go.Add<CanvasAnim>();
		frame.isAnimated = true;
		frame.sprAnim = Kit.Sprs("menuFrame", 3);
		frame.speedAnim = 4;

		var levels = Kit.UI("LevelsMenu", go.transform, 0, 0, 300, 200, false);
		levels.Add<Image>();
		var slide = levels.Add<CanvasAnim>();
		slide.isScrolling = true;
		slide.scrollOffset = new Vector3(0, -10, 0);
		slide.scrollSpeed = 0.5f;
		slide.useAnimCurve = true;
		slide.curve = Kit.Curve(0, 0, 1, 1);
		var arrow = Kit.UI("LevelsArrow", levels.transform, -130, 0, 20, 20).Add<Image>();
		var blink = arrow.gameObject.Add<CanvasAnim>();
		blink.isBlinking = true;
		blink.blinkPeriod = 0.8f;
		var unlocks = levels.Add<TitleUnlocks>();
		unlocks.buttons = new Button[3];
		for (int i = 1; i <= 3; i++) unlocks.buttons[i - 1] = Click(levels.transform, "Level" + i, pm, pm, "GotoLevel", i);
		Click(levels.transform, "Back", pm, pm, "CallExitSub");

		var play = Click(acc.transform, "Play", pm, pm, "GotoLevel", 1);
		var open = Click(acc.transform, "Levels", pm, levels, "SetActive", true);
		var down = Click(acc.transform, "Music-", pm, pm, "MusicDown");
		var up = Click(acc.transform, "Music+", pm, pm, "MusicUp");
		var rebind = Click(acc.transform, "Rebind", pm, keys, "StartAssign", 0);
		var quit = Click(acc.transform, "Quit", pm, pm, "Quit");
		pm.musicVolText = Kit.Label(acc.transform, "MusicVol", "100%");
		pm.accordion = (RectTransform)acc.transform;
		pm.submenus = new[] { levels };
		pm.initFocus = play;
		pm.hideIfSubmenuOpen = new[] { play, open, down, up, rebind, quit };
		pm.accordionSpeedExpand = 3;
		pm.accordionSpeedCollapse = 3;
		pm.canClose = false;
		return pm;
	}

	/// <summary>A button that calls target.method(arg) and then plays the click.</summary>
	static Button Click(Transform parent, string name, PauseMenu pm, Object target, string method, object arg = null)
	{
		var b = Kit.Button(parent, name, target, method, arg);
		b.onClick.AddListener(pm, "ClickSound", 1f);
		return b;
	}
}
