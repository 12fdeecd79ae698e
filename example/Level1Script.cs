/*
 * Adds level 1's stretch from x 60 to 130 to a Level the level builder has already filled, and
 * appends four checkpoints after those it set. Most set pieces are chains: a trigger activates an
 * inactive holder, and each component there names the next one in its RunOnCompletion. Step,
 * Toggler and Trap build the repeated pieces. The whole gun scene sits under one CopScene parent
 * carrying DisableIfGun.
 */
using System.Linq;
using UnityEngine;

/// <summary>Level 1's scripted part, x = 60..130: the policeman's gun scene, zombie traps, switches and props.</summary>
public static class Level1Script
{
	public static void Build(Level lv)
	{
		Kit.Box("Ground2", 60, -2, 130, 0);
		// Concat keeps the earlier checkpoints first, so the order met along x is preserved.
		lv.globals.checkPoints = lv.globals.checkPoints.Concat(new[] {
			Common.CheckPoint("CheckPointCop", 63, 1), Common.CheckPoint("CheckPointGun", 95, 1),
			Common.CheckPoint("CheckPointSwitches", 113, 1), Common.CheckPoint("CheckPointStreet", 120, 1) }).ToArray();
		// Counting from the end finds CheckPointGun as long as exactly two checkpoints follow it.
		// With Level1's two plus these four, Length is 6 and cpGun is 3.
		int cpGun = lv.globals.checkPoints.Length - 3;

		// Props: an animated sign, a crow facing the player, a cloud scrolling on a curve, butterflies gone once passed.
		var sign = Kit.Obj("NeonSign", null, 65, 2.5f);
		sign.Sprite("neon0");
		sign.Animate("neon", 3, 4);
		var crow = Kit.Obj("StreetCrow", null, 68, 0.5f);
		crow.Sprite("crow");
		crow.Add<PropAnim>().facePlayer = true;
		var cloud = Kit.Obj("StreetCloud", null, 66, 6);
		cloud.Sprite("cloud");
		var pa = cloud.Add<PropAnim>();
		// The chained assignment sets both isScrolling and useAnimCurve.
		pa.isScrolling = pa.useAnimCurve = true;
		pa.scrollOffset = new Vector3(4, 0, 0);
		pa.scrollSpeed = 0.25f;
		// The curve passes through (0, 0), (0.5, 0.2) and (1, 1).
		pa.curve = Kit.Curve(0, 0, 0.5f, 0.2f, 1, 1);
		var fly = Kit.Obj("Butterflies", null, 67, 1.5f);
		fly.Sprite("butterflies");
		fly.Add<HideAtDist>().onlyOnExit = true;

		// The gun scene, hidden once gun 1 is unlocked: a trigger starts the steps, the last enables the policeman.
		var scene = Kit.Obj("CopScene");
		scene.Add<DisableIfGun>().gun = 1;
		var cop = Kit.Obj("Policeman", scene.transform, 92, 1);
		cop.Sprite("cop");
		cop.Audio("sfxLand");
		cop.Audio("sfxPickup");
		Kit.Obj("voice", cop.transform, 0, 0.5f);
		// The emote starts inactive; the ask step lists it in activates.
		var emote = Kit.Obj("CopEmote", cop.transform, 0, 1.5f, false);
		emote.Sprite("emoteAlert");
		var siren = Kit.Obj("Siren", scene.transform, 94, 1.5f, false);
		siren.Sprite("siren");
		pa = siren.Add<PropAnim>();
		pa.isBlinking = true;
		pa.blinkPeriod = 0.5f;
		var puff = Kit.Obj("Smoke", scene.transform, 94, 0.5f, false);
		puff.Sprite("smoke0");
		var one = puff.Add<AnimSingle>();
		one.sprAnim = Kit.Sprs("smoke", 4);
		one.speedAnim = 8;
		one.lifetime = 0.8f;
		// On PropLayer the gun ignores the player and zombie layers, as set up by Host, but it
		// still meets terrain.
		var gun = Kit.Obj("CopGun", scene.transform, 87.5f, 1.5f, false);
		gun.layer = Kit.PropLayer;
		gun.Sprite("gun");
		gun.Add<BoxCollider2D>().size = new Vector2(0.5f, 0.3f);
		var trap = Kit.Obj("CopTrap", scene.transform, 87.5f, 1).Add<ZombieTrap>();
		trap.zombiePrefab = Prefabs.zombie;

		var pol = cop.Add<ScenarioPoliceman>();
		// The policeman's scenario stays disabled until the talk lists it in RunOnCompletion.
		pol.enabled = false;
		pol.trap = trap;
		pol.sprZombieThrow = Kit.Sprs("zombieThrow", 3);
		pol.sprCopThrown = Kit.Sprs("copThrown", 2);
		pol.sprBarbara = Kit.Sprs("playerBorrow", 3);
		pol.caughtOffset = new Vector3(0.5f, 0.3f, 0);
		pol.initVelocity = new Vector3(3, 10, 0);
		pol.gun = gun.Add<Rigidbody2D>();
		pol.gunForce = new Vector2(-8, 4);
		var ambulance = Kit.Obj("AmbulanceLight", null, 100, 2, false);
		ambulance.Sprite("ambulanceLight");
		pa = ambulance.Add<PropAnim>();
		pa.isBlinking = true;
		pa.blinkPeriod = 0.4f;
		pol.activates = new[] { ambulance };

		var steps = Kit.Obj("CopSteps", scene.transform, 0, 0, false);
		// A null speaker is the player, so the cop speaks first and the player answers.
		var talk = Kit.Talk(steps, Kit.Arr("Evening, miss. Nothing to see here.", "But officer, the dead are walking!"), cop.transform, null);
		talk.direction = new[] { -1f, -1 };
		talk.anims = new[] { ScenarioSimple.AnimSwitch.None, ScenarioSimple.AnimSwitch.DisableBefore };
		talk.reenableAnimsAtEnd = false;
		talk.RunOnCompletion = new MonoBehaviour[] { pol };
		// The chain is built backwards so each step can name its successor: steer, then walk, ask,
		// talk, and finally the policeman. Only steer starts enabled. It moves the player right
		// until x 80, walk moves the cop left at 3 units until x 86, and ask waits 0.5 with the
		// emote.
		var ask = Step(steps, 0.5f, false, talk);
		ask.askForContinue = true;
		ask.activates = new[] { emote };
		var walk = Step(steps, 3, false, ask);
		walk.manipulateTransform = cop.transform;
		walk.velocityTransform = new Vector3(-3, 0, 0);
		walk.untilTransformPassesX = 86;
		walk.toggles = new[] { siren };
		var steer = Step(steps, 4, true, walk);
		steer.manipulatePlayer = true;
		steer.directionPlayer = 1;
		steer.untilPlayerPassesX = 80;
		// The trigger is parented to the scene, so it goes away with the rest of CopScene.
		Toggler("CopTrigger", 72, TogglerTrigger.Action.Activate, TogglerTrigger.Sound.No, true, scene.transform, steps, puff);

		// Respawning at the gun checkpoint brings back what the policeman switched on.
		var auto = Kit.Obj("AmbulanceAuto").Add<TogglerAuto>();
		auto.objects = new[] { ambulance };
		// Setting min and max both to cpGun (3) limits this to a respawn at CheckPointGun itself.
		auto.requireCheckPointAtLeast = auto.requireCheckPointAtMost = cpGun;

		// Zombies rise from the street one after another, then one more where the player steps.
		var traps = Kit.Obj("StreetTraps", null, 0, 0, false);
		var zt = traps.Add<ScenarioZombieTraps>();
		zt.camOffseter = Kit.Obj("TrapsView", traps.transform, 104, 1).transform;
		// The traps at 102, 104.5 and 107 pair by index with delays 0.4, 0.9 and 1.4.
		zt.trap = new[] { 102, 104.5f, 107 }.Select(x => Trap("StreetTrap", x, traps.transform)).ToArray();
		zt.delay = new[] { 0.4f, 0.9f, 1.4f };
		zt.totalDelay = 2;
		zt.RunOnCompletion = new MonoBehaviour[0];
		Toggler("TrapsTrigger", 98, TogglerTrigger.Action.Activate, TogglerTrigger.Sound.Yes, true, null, traps);
		// The pit trap is not part of the StreetTraps chain; it is its own trigger, active from
		// the start.
		var pit = Kit.Trigger("PitTrap", 110, 1, 1, 4).Add<ZombieTrap>();
		pit.zombiePrefab = Prefabs.zombie;
		pit.delay = 0.2f;

		// Switches: a lamp toggled on each pass, a barricade removed, a radio played once.
		var lamp = Kit.Obj("LampLight", null, 114, 3, false);
		lamp.Sprite("lampLight");
		Toggler("LampSwitch", 114, TogglerTrigger.Action.Toggle, TogglerTrigger.Sound.Yes, false, null, lamp);
		var barricade = Kit.Obj("Barricade", null, 116, 0.5f);
		barricade.Sprite("barricade");
		Toggler("BarricadeTrigger", 115.5f, TogglerTrigger.Action.Deactivate, TogglerTrigger.Sound.OnlyIfWorked, false, null, barricade);
		var radio = Kit.Obj("Radio", null, 118, 0.5f);
		radio.Sprite("radio");
		Kit.Talk(radio, Kit.Arr("...all units, the dead are walking downtown..."), radio.transform);
		// Passing the radio trigger runs the radio's talk once.
		Toggler("RadioTrigger", 117, TogglerTrigger.Action.RunScenario, TogglerTrigger.Sound.OnlyIfWorked, true, null, radio);
	}

	static ScenarioHC Step(GameObject go, float duration, bool on, MonoBehaviour next)
	{
		var s = go.Add<ScenarioHC>();
		s.enabled = on;
		s.duration = duration;
		// The three fields share one empty array. Callers that need objects assign a new array, as
		// ask.activates does, rather than writing into this one.
		s.activates = s.deactivates = s.toggles = new GameObject[0];
		s.RunOnCompletion = new[] { next };
		return s;
	}

	static void Toggler(string name, float x, TogglerTrigger.Action action, TogglerTrigger.Sound sound, bool once, Transform parent, params GameObject[] objects)
	{
		var go = Kit.Trigger(name, x, 1, 1, 4, parent);
		var t = go.Add<TogglerTrigger>();
		t.objects = objects;
		t.action = action;
		t.playSound = sound;
		t.fireOnce = once;
		// A sound-playing trigger gets an audio source with the clip "sfx" + name, such as
		// sfxTrapsTrigger.
		if (sound != TogglerTrigger.Sound.No) go.Audio("sfx" + name);
	}

	static ZombieTrap Trap(string name, float x, Transform parent)
	{
		// Each trap sits at (x, 1) under the given parent and spawns the shared zombie prefab.
		var t = Kit.Obj(name, parent, x, 1).Add<ZombieTrap>();
		t.zombiePrefab = Prefabs.zombie;
		return t;
	}
}
