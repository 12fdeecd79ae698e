using UnityEngine;

/// <summary>Level 2: the hunter (gun 2), an elevator up to the factory floor, the factory wipes, the holograms, the exit.</summary>
public static class Level2
{
	public const float ElevatorX = 30, Upper = 8;

	public static void Build()
	{
		var lv = Common.LevelScene("musicLevel2", -10, -6, 100, 20, -5, 1);
		lv.player.GetComponent<Shooter>().gun = 1;
		Kit.Box("Ground", -14, -2, 36, 0);
		Kit.Box("WallLeft", -15, 0, -14, 12);
		Kit.Box("UpperFloor", 36, -2, 105, Upper - 0.02f); // a hair below the elevator's stop, so riders step off
		// The bubble the hunter talks in: woken at once, then hidden until he speaks.
		GameObject bubble = null;
		Engine.Build(() => bubble = Object.Instantiate(Prefabs.speechBubble));
		bubble.SetActive(false);

		var hunter = Hunter(14);
		var trigger = Kit.Trigger("HunterTrigger", 4, 1, 1, 4);
		var tt = trigger.Add<TogglerTrigger>();
		tt.objects = new[] { hunter.gameObject };
		tt.fireOnce = true;
		trigger.Add<DisableIfGun>().gun = 2;
		var sign = Kit.Obj("HunterSign", null, 2, 1);
		sign.Sprite("signHunter");
		sign.Add<DisableIfGun>().gun = 2;

		var cp0 = Common.CheckPoint("CheckPoint0", 20, 1);
		var elv = Elevator();
		var zombie = Object.Instantiate(Prefabs.zombie, new Vector3(ElevatorX - 0.5f, 1, 0), Quaternion.identity);
		zombie.GetComponent<ZombieAI>().blind = true;

		var cp1 = Common.CheckPoint("CheckPoint1", 44, Upper + 1);
		lv.globals.checkPoints = new[] { cp0, cp1 };

		var holos = new[] { Hologram("Hologram0", 62), Hologram("Hologram1", 67) };
		var script = Kit.Obj("FactoryScript", null, 0, 0, false);
		var show = script.Add<ScenarioHologram>();
		show.enabled = false;
		show.holograms = holos;
		show.setEnabled = true;
		show.duration = 3;
		show.startMusic = Kit.Clip("musicHologram", 60);
		show.RunOnCompletion = new MonoBehaviour[0];
		var factory = Factory();
		MonoBehaviour next = show;
		for (int i = 3; i >= 0; i--)
		{
			var r = script.Add<ScenarioFactoryRunner>();
			r.factory = factory;
			r.extraDuration = 1;
			r.RunOnCompletion = new[] { next };
			r.enabled = i == 0;
			next = r;
		}
		var ft = Kit.Trigger("FactoryTrigger", 50, Upper + 1, 1, 4).Add<TogglerTrigger>();
		ft.objects = new[] { script };
		ft.fireOnce = true;

		var collapse = Kit.Obj("HologramCollapse", null, 0, 0, false).Add<ScenarioHologram>();
		collapse.holograms = holos;
		collapse.duration = 2;
		collapse.startMusic = Kit.Clip("musicLevel2", 120);
		collapse.RunOnCompletion = new MonoBehaviour[0];
		var ct = Kit.Trigger("CollapseTrigger", 75, Upper + 1, 1, 4).Add<TogglerTrigger>();
		ct.objects = new[] { collapse.gameObject };
		ct.fireOnce = true;
	}

	/// <summary>The hunter waits inactive right of the trigger; he runs left to the player, talks, gives gun 2 and runs off.</summary>
	static ScenarioHunter Hunter(float x)
	{
		var go = Kit.Obj("Hunter", null, x, 1, false);
		go.layer = Kit.PropLayer;
		go.Sprite("hunterWalk0");
		go.Add<BoxCollider2D>().size = new Vector2(1, 2);
		go.Add<Rigidbody2D>().isKinematic = true;
		go.Add<Body2D>();
		go.Animate("hunterWalk", 6, 10);
		go.Animate("hunterRun", 6, 10, false);
		var h = go.Add<ScenarioHunter>();
		h.sprHunter = Kit.Sprs("hunterTalk", 2);
		h.sprBarbara = Kit.Sprs("playerSurprised", 3);
		h.lines = new[] { "Whoa there! Easy, I'm human.", "Here, take my shotgun.", "I've got a boat to catch!", "Good luck out there!" };
		h.giveAtLine = 1;
		h.runAtLine = 2;
		h.activates = new GameObject[0];
		h.skipIfCheckPointLoaded = 0;
		h.startMusic = Kit.Clip("musicHunter", 60);
		h.endMusic = Kit.Clip("musicLevel2", 120);
		return h;
	}

	/// <summary>A platform flush with the ground that carries what stands on it up to the upper floor, stopping halfway.</summary>
	static Elevator Elevator()
	{
		var go = Kit.Obj("Elevator", null, ElevatorX, 0);
		go.Sprite("elevator");
		var hum = go.Audio("sfxElevatorHum");
		hum.loop = true;
		hum.Play(); // as playOnAwake would: the elevator only sets its volume and pitch
		var e = go.Add<Elevator>();
		e.panel = Kit.Obj("ElevatorPanel", go.transform, 2.5f, 2).Sprite("panelDown");
		e.sprPanel = new[] { Kit.Spr("panelDown"), Kit.Spr("panelUp") };
		e.maxDisplace = Upper;
		e.moveSpeed = 2;
		e.mustReturn = true;
		e.xMax = 6;
		e.midStops = new[] { 4f };
		e.stopOnGo = true;
		e.intervalMid = 1;
		var t = Kit.Trigger("ElevatorTrigger", ElevatorX + 3, 1, 2, 2);
		var et = t.Add<ElevatorTrigger>();
		t.Audio("sfxElevatorBell");
		et.elevator = e;
		et.delay = 1;
		Kit.Trigger("EmergencyReturn", 40, Upper + 1, 1, 2).Add<ElevatorEmergencyReturn>().elevator = e;
		return e;
	}

	/// <summary>A window on the factory: a conveyor with three workers; its wipe shows the scene, turns them, hides it.</summary>
	static ScenarioFactory Factory()
	{
		var go = Kit.Obj("Factory", null, 56, Upper + 4, false);
		var f = go.Add<ScenarioFactory>();
		f.sceneWidth = 10;
		f.boxStartingFrames = new[] { 0, 3, 6, 9, 0 };
		var wipe = Kit.Obj("FactoryWipe", go.transform, 0, 0, false);
		wipe.Sprite("factoryWipe");
		wipe.transform.localScale = new Vector3(10, 4, 1);
		f.transition = wipe.transform;
		f.transSpeed = 1;
		f.transCurve = Kit.Curve(0, 0, 1, 1);
		var scene = Kit.Obj("FactoryScene", go.transform, 0, 0, false);
		scene.Sprite("factoryInside");
		f.scene = scene;
		f.sprHuman = Kit.Sprs("worker", 4);
		f.sprZombie = Kit.Sprs("workerZombie", 4);
		f.sprBox = Kit.Sprs("box", 10);
		f.animSpeed = 4;
		f.rndrWorker = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++) f.rndrWorker[i] = Kit.Obj("Worker" + i, scene.transform, (i - 1) * f.workerDist, 1).Sprite("worker0");
		f.sprConveyor = Kit.Sprs("conveyor", 3);
		f.animSpeedConveyor = 8;
		f.rndrConveyor = Kit.Obj("Conveyor", scene.transform, 0, -1).Sprite("conveyor0");
		f.boxBasic = Kit.Obj("Box", scene.transform, 0, -0.5f);
		f.boxBasic.Sprite("box0");
		return f;
	}

	/// <summary>An inactive hologram standing on the upper floor with two grams above its beam.</summary>
	static Hologram Hologram(string name, float x)
	{
		var go = Kit.Obj(name, null, x, Upper, false);
		go.Sprite("beam0");
		go.Audio();
		var h = go.Add<Hologram>();
		h.sprBeam = Kit.Sprs("beam", 4);
		h.sprBeamSteady = Kit.Sprs("beamSteady", 3);
		h.gramScaleCurve = Kit.Curve(0, 0, 1, 1);
		h.gramColors = new[] { new Color(0, 1, 1, 0.8f), new Color(0, 0.5f, 1, 0.5f) };
		h.auShrink = Kit.Clip("sfxHologramShrink");
		for (int i = 0; i < 2; i++) Kit.Obj(name + "Gram" + i, go.transform, i - 0.5f, 2 + i).Sprite("gram" + i);
		return h;
	}
}
