using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene 4, the boss: a tower of floors at y 0, 8, 16 and 24 joined by three retreat elevators (right, left, right).
/// Phase 0 on floor 0, phase 1 (zombie doors) on floor 1, phase 2 (batteries) on floor 2; beating it opens the wall
/// on floor 3, where the ending steps start on the escape elevator.
/// </summary>
public static class Level3
{
	/// <summary>
	/// These assets are made on the first build and reused while they still exist.
	/// </summary>
	static GameObject syvabex, cat;

	public static void Build()
	{
		var lv = Common.LevelScene("musicBoss", -1, -3, 27, 34, 2, 1);
		// This level starts with gun 1.
		lv.player.GetComponent<Shooter>().gun = 1;
		Kit.Box("Ground", -1, -2, 25, 0);
		Kit.Box("WallL", -2, -2, 0, 34);
		Kit.Box("WallR", 24, -2, 26, 34);
		// Each floor leaves a gap for a lift. Floor1 ends at 19.5 before Elevator0 at 21.5, Floor2
		// starts at 4 after Elevator1 at 1.5, and Floor3 leaves the right gap for Elevator2.
		Kit.Box("Floor1", 0, 7, 19.5f, 8);
		Kit.Box("Floor2", 4, 15, 24, 16);
		Kit.Box("Floor3", 0, 23, 19.5f, 24);
		// There is one checkpoint per floor, at y 1, 9 and 17 on floors 0, 8 and 16.
		lv.globals.checkPoints = new[] { Common.CheckPoint("CP0", 4, 1), Common.CheckPoint("CP1", 18, 9), Common.CheckPoint("CP2", 5, 17) };

		// Each lift rises 8, the floor spacing.
		var lifts = new[] { Lift("Elevator0", 21.5f, 0, 8), Lift("Elevator1", 1.5f, 8, 8), Lift("Elevator2", 21.5f, 16, 8) };

		var b = Kit.Obj("Boss", null, 26, 5);
		b.layer = Kit.BossLayer;
		b.Sprite("bossIdle0");
		b.Add<BoxCollider2D>().size = new Vector2(2, 2);
		b.Add<SpriteMask>().enabled = false;
		b.Audio();
		b.Audio("sfxBossHit");
		b.Audio("sfxShieldOff");
		b.Animate("bossIdle", 4, 10);
		b.Animate("bossFly", 4, 10, false);
		Kit.Obj("barrel", b.transform, -1.2f, 0);
		Kit.Obj("flash", b.transform).Sprite("bossFlash", false);
		Kit.Obj("charge", b.transform, -1.2f, 0).Sprite("bossCharge", false);
		var boss = b.Add<BossDoctor>();
		var hc = b.Add<ScenarioHC>();
		hc.activates = hc.deactivates = hc.toggles = new GameObject[0];
		hc.duration = 1;
		hc.manipulateTransform = b.transform;
		// Moving at -4 for duration 1 takes the boss from x 26, on WallR, to about 22 inside the
		// room.
		hc.velocityTransform = new Vector3(-4, 0, 0);
		var talk = Kit.Talk(b, Kit.Arr("Nobody touches my time machine!", "Then come and stop me."), b.transform, null);
		talk.skipIfCheckPointLoaded = 0;
		hc.RunOnCompletion = new MonoBehaviour[] { talk };

		boss.shield = new SpriteRenderer[2];
		boss.shieldBlinker = new PropAnim[2];
		for (int i = 0; i < 2; i++)
		{
			var s = Kit.Obj("Shield" + i, b.transform);
			boss.shield[i] = s.Sprite("shield" + i, false);
			var p = boss.shieldBlinker[i] = s.Add<PropAnim>();
			p.isBlinking = true;
			p.blinkPeriod = 0.2f;
			p.enabled = false;
		}
		boss.shieldBlinkIntervals = new[] { 6, 12, 18, 22, 26, 30, 40 };
		// These are x,y pairs, one point per floor height: (16,2), (12,10), (12,18), (10,27).
		boss.initPoint = Pts(16, 2, 12, 10, 12, 18, 10, 27);
		var adaptive = Kit.Obj("RoamAdaptive", null, 11, 10).Add<RoamPointAdaptive>();
		adaptive.delimiter = Kit.Obj("RoamDelimiter", null, 3, 14).transform;
		boss.roamPoints = new[]
		{
			new BossDoctor.PointSet { point = Pts(12, 2, 19, 4, 14, 1) },
			new BossDoctor.PointSet { point = new[] { Pts(14, 10)[0], Pts(6, 12)[0], adaptive.transform } },
			new BossDoctor.PointSet { point = Pts(9, 18, 17, 20, 12, 17) },
		};
		boss.roamInterval = 4;
		boss.shootInterval = new[] { 1.2f, 2f };
		boss.inaccuracy = new[] { 0.05f, 0.15f };
		boss.pellets = new[] { 1, 3 };
		boss.bulletLifetime = new[] { 2f, 2f };
		boss.bulletSpeed = new[] { 8f, 8f };
		boss.chargeDelay = 1;
		boss.auShoot = Kit.Clips("sfxBossShoot", 2);
		boss.auCharge = Kit.Clip("sfxBossCharge");
		// Phase 3 is what follows the last defeat: the boss flies to its last point and its bar reads 0.
		boss.hpMax = new[] { 6, 6, 2, 1 };
		boss.hpCanvas = Kit.UI("BossHp", lv.canvas.transform, 0, 300, 400, 20, false);
		boss.hpBar = Kit.UI("BossHpBar", boss.hpCanvas.transform, 0, 0, 400, 20).Add<Image>();
		boss.hpBar.color = new Color(1, 0, 0, 1);
		boss.retreatElevator = lifts;
		boss.firstElevatorPanel = lifts[0].panel.gameObject;
		// Both zombie doors are on floor 1, at y 9.
		boss.doors = new[] { Door("ZombieDoor1", 6, 9, Prefabs.zombie, "zombieMockup", "doorPanel"), Door("ZombieDoor2", 10, 9, Prefabs.zombie, "zombieMockup", "doorPanel") };
		boss.doorInterval = 5;
		// The first retreat lets a cat out on floor 1; the last defeat opens the wall on floor 3 to the ending.
		if (!cat) cat = Prefabs.Asset("Cat", go => Common.Cat(go));
		var wall = Door("EndWall", 16, 26, null, null, null);
		// The wall's panel is 4 tall (-2..2), so it slides up 4 rather than the default 2.
		wall.doorOpen[0] = new Vector3(0, 4, 0);
		wall.lingerOpen = 0;
		// Entries follow the retreats; the middle one is null, so nothing opens after the second.
		boss.catDoors = new[] { Door("CatDoor", 13, 8.5f, cat, "catMockup", "doorPanel"), null, wall };
		boss.startMusic = Kit.Clip("musicBoss", 120);

		// Rally triggers: phase 1 on floor 1, phase 2 on floor 2.
		Rally(boss, 1, 16, 9.5f);
		Rally(boss, 2, 7, 17.5f);
		// Batteries sit on floor 2 at y 17, on the boss layer so player bullets reach them.
		Battery("Battery1", boss, 11);
		Battery("Battery2", boss, 15);

		if (!syvabex) syvabex = Prefabs.Asset("Syvabex", go =>
		{
			go.layer = Kit.PropLayer;
			go.Sprite("syvabexFall");
			go.Add<Body2D>();
			go.Add<Rigidbody2D>().isKinematic = true;
			go.Add<BoxCollider2D>().size = new Vector2(1, 2);
		});
		var tm = Kit.Obj("TimeMachine", null, 7, 25.5f);
		tm.Sprite("timeMachine");
		tm.Animate("timeMachineUp", 4, 10, false);
		tm.Animate("timeMachineDown", 4, 10, false);
		tm.Audio("sfxTimeMachine").loop = true;
		var voice = Kit.Obj("SyvabexVoice", null, 0, 0, false);
		voice.Sprite("syvabexVoice");
		// The escape lift has no call trigger and does not return.
		var escape = Lift("EscapeElevator", 3, 24, 8, false);
		escape.mustReturn = false;

		var door = Door("SyvabexDoor", 1, 26.5f, syvabex, "syvabexMockup", "doorPanel");
		var end = Kit.Obj("BossEnd", null, 0, 0, false);
		// Only the first step starts enabled, and each one enables the next.
		int[] phases = { 0, 1, 4, 5, 6, 7 };
		var steps = new ScenarioBossEnd[phases.Length];
		for (int i = 0; i < steps.Length; i++)
		{
			var s = steps[i] = end.Add<ScenarioBossEnd>();
			s.phase = phases[i];
			s.boss = boss;
			s.syvabexDoor = door;
			s.sprSyvabex = new[] { Kit.Spr("syvabex") };
			s.syvabexVoice = voice.transform;
			s.timemachine = tm.transform;
			s.doctorAnims = new GameObject[0];
			s.elevator = escape;
			s.enabled = i == 0;
			if (i > 0) steps[i - 1].enables = new MonoBehaviour[] { s };
		}
		// The loop only sets enables on the step before, so the last one is given an empty list
		// here.
		steps[5].enables = new MonoBehaviour[0];
		var go2 = Kit.Trigger("EndTrigger", 3.2f, 25, 0.4f, 2);
		var tt = go2.Add<TogglerTrigger>();
		// EndTrigger activates the inactive BossEnd once.
		tt.objects = new[] { end };
		tt.fireOnce = true;
	}

	/// <summary>Brings the retreated boss back in that phase when the player walks in.</summary>
	static void Rally(BossDoctor boss, int phase, float x, float y)
	{
		var r = Kit.Trigger("Rally" + phase, x, y, 1, 3).Add<TriggerBossRally>();
		r.boss = boss;
		r.onlyForPhase = phase;
	}

	static Transform[] Pts(params float[] xy)
	{
		// An odd count drops the last value. Pts(9,18,17,20,12,17) gives three points.
		var t = new Transform[xy.Length / 2];
		for (int i = 0; i < t.Length; i++) t[i] = Kit.Obj("Point", null, xy[2 * i], xy[2 * i + 1]).transform;
		return t;
	}

	/// <summary>A retreat elevator resting at y that rises by up, with a call trigger and panel at its foot.</summary>
	static Elevator Lift(string name, float x, float y, float up, bool call = true)
	{
		var go = Kit.Obj(name, null, x, y);
		go.Sprite("elevator");
		go.Audio("sfxElevator").loop = true;
		var e = go.Add<Elevator>();
		e.maxDisplace = up;
		e.moveSpeed = 3;
		e.mustReturn = true;
		e.midStops = new float[0];
		e.xMin = -1.5f;
		e.sprPanel = Kit.Sprs("elevatorPanel", 2);
		var t = Kit.Trigger(name + "Call", x + 0.25f, y + 1, 3.5f, 2);
		e.panel = t.Sprite("elevatorPanel0");
		// Without a call trigger the panel sprite still shows, but there is no ElevatorTrigger or
		// call sound.
		if (!call) return e;
		var et = t.Add<ElevatorTrigger>();
		et.elevator = e;
		et.delay = 1;
		t.Audio("sfxElevatorCall");
		return e;
	}

	/// <summary>A door whose panel slides up; a mockup sprite marks where it lets the prefab out. Without a panel sprite the panel is a wall.</summary>
	static ZombieDoor Door(string name, float x, float y, GameObject prefab, string mockup, string panel)
	{
		var go = Kit.Obj(name, null, x, y);
		go.Audio("sfxDoor");
		var d = go.Add<ZombieDoor>();
		d.zombiePrefab = prefab;
		// Without a panel sprite the panel is a 1 by 4 terrain box that blocks movement until it
		// slides.
		var p = panel != null ? Kit.Obj("Panel", go.transform) : Kit.Box("Panel", -0.5f, -2, 0.5f, 2, Kit.Terrain, go.transform);
		if (panel != null) p.Sprite(panel);
		d.door = new[] { p.transform };
		d.doorOpen = new[] { new Vector3(0, 2, 0) };
		// With no mockup the array is empty, not null.
		d.mockup = mockup != null ? new[] { Kit.Obj("Mockup", go.transform).Sprite(mockup) } : new SpriteRenderer[0];
		return d;
	}

	static void Battery(string name, BossDoctor boss, float x)
	{
		var go = Kit.Obj(name, null, x, 17);
		go.layer = Kit.BossLayer;
		go.Sprite("battery0");
		var bat = go.Add<BossBattery>();
		bat.boss = boss;
		bat.explosionPrefab = Prefabs.explosion;
		bat.sprDestroyed = Kit.Spr("batteryDestroyed");
		// Four player hits destroy a battery.
		bat.hp = 4;
		go.Animate("battery", 4, 10, false);
		go.Add<SpriteMask>().enabled = false;
		Kit.Obj("flash", go.transform).Sprite("batteryFlash", false);
		go.Audio("sfxBatteryHit");
		go.Audio("sfxBatteryBoom");
		go.Add<BoxCollider2D>().size = new Vector2(1, 2);
	}
}
