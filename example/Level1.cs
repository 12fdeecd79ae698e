using UnityEngine;

/// <summary>Level 1 up to x = 60: a wall, water, a pit, an NPC, the cat, then idle zombies behind a pit; Level1Script adds the rest.</summary>
public static class Level1
{
	public static void Build()
	{
		var lv = Common.LevelScene("musicLevel1", -10, -6, 130, 10, 0, 1);
		var player = lv.player.transform;
		Kit.Box("WallLeft", -11, -2, -10, 10);
		Kit.Box("Ground", -11, -2, 10, 0);
		Kit.Box("Wall", 5, 0, 6, 1.5f);
		Kit.Box("WaterBed", 10, -2, 18, -1.5f);
		Kit.Box("Bank", 18, -2, 22, 0);
		Kit.Box("GroundNPC", 25, -2, 45, 0);
		Kit.Box("GroundZombies", 47, -2, 60, 0);
		Kit.Box("PitFloor", -10, -10, 60, -9);

		// Water: one tile a unit; its sound plays from the start (as on awake) while Globals sets its volume.
		var water = Kit.Obj("Water", null, 10, -1);
		var au = lv.globals.auWater = water.Audio("sfxWater");
		au.loop = true;
		au.volume = 0;
		au.Play();
		for (int i = 0; i < 8; i++)
		{
			var tile = Kit.Trigger("WaterTile" + i, i + 0.5f, 0, 1, 1, water.transform);
			tile.Sprite("water0");
			var wt = tile.Add<WaterTile>();
			wt.sprite = Kit.Sprs("water", 4);
			wt.minSpeed = 2;
			wt.maxSpeed = 12;
			wt.speedDecay = 10;
		}

		// The NPC: the first talk points the way and lights the sign, later talks repeat the second.
		var npc = Kit.Obj("NPC", null, 29, 3);
		npc.Sprite("npcIdle0");
		npc.Animate("npcIdle", 2, 2);
		npc.Add<NPCSpeakPrompt>().customText = "Talk";
		Globals.DropOnGround(npc.transform, new Vector2(0, -1));
		var signObj = Kit.Obj("Sign", null, 31, 1);
		signObj.Sprite("signArrow0");
		var sign = signObj.Animate("signArrow", 2, 4, false);
		sign.isBlinking = true;
		sign.blinkPeriod = 0.5f;
		var first = Kit.Talk(npc, Kit.Arr("Oh, hello there!", "Have you seen my cat?", "It ran east. Mind the zombies!", ""),
			Kit.Arr(npc.transform, player, npc.transform, npc.transform));
		first.direction = new[] { -1f };
		first.sprite = new[] { Kit.Spr("npcWave"), Kit.Spr("playerAsk"), Kit.Spr("npcPoint"), null };
		first.music = new[] { Kit.Clip("musicNPC", 60), null, null, Kit.Clip("musicLevel1", 120) };
		first.anims = new[] { ScenarioSimple.AnimSwitch.DisableBefore, ScenarioSimple.AnimSwitch.TempDisable };
		first.RunOnCompletion = new MonoBehaviour[] { sign };
		Kit.Talk(npc, Kit.Arr("Go on, east!"), npc.transform);

		// Her line on spotting the cat, not replayed after a checkpoint.
		var spot = Kit.Trigger("CatSpotTrigger", 31, 4, 1, 10).AddComponent<TogglerTrigger>();
		spot.objects = new[] { Kit.Obj("CatSpotted") };
		spot.action = TogglerTrigger.Action.RunScenario;
		spot.fireOnce = true;
		Kit.Talk(spot.objects[0], Kit.Arr("Is that my cat over there?!")).skipIfCheckPointLoaded = 0;

		// Level1Script appends its checkpoints to these.
		lv.globals.checkPoints = new[] { Common.CheckPoint("CheckPoint0", 33, 1), Common.CheckPoint("CheckPoint1", 42, 1) };

		var cat = Common.Cat(Kit.Obj("Cat", null, 38, 2));
		Globals.DropOnGround(cat.transform, new Vector2(0, -0.5f));

		// Idle zombies past the second pit: one that chases the player falls in.
		foreach (var (name, x) in new[] { ("ZombieA", 51f), ("ZombieB", 55f) })
		{
			var z = Object.Instantiate(Prefabs.zombie, new Vector3(x, 2, 0), Quaternion.identity);
			z.name = name;
			Globals.DropOnGround(z.transform, new Vector2(0, -1));
		}

		Level1Script.Build(lv);
	}
}
