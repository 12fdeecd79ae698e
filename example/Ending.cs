/*
 * Builds the ending scene from the shared scene parts. It adds a sky and city backdrop, two
 * figures each with a Head child, two hidden caption panels, and one Outro object. The Outro's
 * arrays line up by index with the speakers and captions, and its background scroll starts
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Ending
{
	public static void Build()
	{
		var lv = Common.Scene("musicEnding");
		var sky = Kit.Obj("Sky", null, 0, 4);
		sky.Sprite("endingSky");
		var city = Kit.Obj("City", null, 0, 1);
		city.Sprite("endingCity");

		string[] names = { "Heroine", "Hunter" };
		var speakers = new Transform[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			// x = -2 + 4i puts Heroine at -2 and Hunter at 2. Each sprite name is the lowercased
			// name plus Idle, such as heroineIdle.
			var s = Kit.Obj(names[i], null, -2 + 4 * i, 0);
			s.Sprite(names[i].ToLower() + "Idle");
			Kit.Obj("Head", s.transform, 0, 0.5f);
			speakers[i] = s.transform;
		}

		string[] texts = { "And so the city slept again.", "Thanks for playing!" };
		var captions = new Text[texts.Length];
		for (int i = 0; i < texts.Length; i++)
		{
			// The panels start inactive, stacked 60 apart: caption 0 at y -200 and caption 1 at y
			// -260.
			var panel = Kit.UI("CaptionPanel" + i, lv.canvas.transform, 0, -200 - 60 * i, 640, 48, false);
			panel.Add<CaptionExpander>();
			captions[i] = Kit.Label(panel.transform, "Caption" + i, texts[i]);
		}

		var go = Kit.Obj("Outro");
		var so = go.Add<ScenarioOutro>();
		so.speakers = speakers;
		so.thinking = new[] { Kit.Spr("heroineThink"), Kit.Spr("hunterThink") };
		so.lines = new[] { "We made it.", "The night is over." };
		so.caption = captions;
		so.delay = new[] { 1f, 0.5f };
		so.delayCharacter = 0.05f;
		var bg = go.Add<BgScrollDown>();
		bg.BGs = new[] { sky.transform, city.transform };
		bg.BGfactors = new[] { 2f, 6f };
		bg.bgScrollDur = 4;
		bg.bgScrollCurve = Kit.Curve(0, 0, 0.5f, 0.7f, 1, 1);
		bg.enabled = false;
		go.Add<KeyWatcher>();
	}
}
