/*
 * Plays scene 4, the boss tower, through its boss phases and its ending. Start sets the checkpoint
 * and gun 1 before Load(4, 70). Shoot alternates one facing frame with bursts of Space until a
 * condition holds. RideUp walks onto the shaft's elevator and waits to arrive. The tests follow
 * the boss's phase, hp, retreats and spawned objects, then the ending's ScenarioBossEnd steps
 * through to scene 5.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Scene 4, the boss tower: phase 0 on floor 0, 1 on floor 1, 2 on floor 2, the ending on floor 3.</summary>
public class Level3Tests : GameTest
{
	static BossDoctor Boss => Get<BossDoctor>("Boss");

	/// <summary>Faces right (or left) and shoots with Space until the condition holds.</summary>
	static bool Shoot(Func<bool> done, int rounds = 60, KeyCode face = KeyCode.RightArrow)
	{
		// Each round is one frame holding the facing key, then up to 19 frames of Space. The
		// default 60 rounds allow up to 1200 frames; the result is done() checked once more at the
		// end.
		for (int i = 0; i < rounds && !done(); i++)
		{
			Frames(1, face);
			Until(done, 19, KeyCode.Space);
		}
		return done();
	}

	/// <summary>Starts at a checkpoint with gun 1, as a KO respawn would.</summary>
	static void Start(int checkPoint)
	{
		Globals.lastCheckPoint = checkPoint;
		Shooter.unlockedGuns = 1;
		Load(4, 70);
	}

	/// <summary>Walks right onto the elevator at the foot of the shaft and rides it up to the floor above.</summary>
	static void RideUp(float floor)
	{
		Assert.True(Until(() => Player.transform.position.x > 21, 400, KeyCode.RightArrow));
		// Up to three tries, each waiting 600 frames for y above floor + 0.9; RideUp(8) needs y >
		// 8.9.
		for (int i = 0; i < 3 && Player.transform.position.y < floor; i++)
		{
			Until(() => Player.transform.position.y > floor + 0.9f, 600);
			// An elevator that went back without the player is called again from its panel.
			if (Player.transform.position.y < floor) { Frames(60, KeyCode.LeftArrow); Frames(60, KeyCode.RightArrow); }
		}
		Assert.True(Player.transform.position.y > floor + 0.9f && Player.grounded);
	}

	[Fact]
	public void BossFight()
	{
		Start(-1);
		var boss = Boss;
		// Dismisses the opening talk with Return, up to 20 times, while its scenario is enabled.
		for (int i = 0; i < 20 && boss.GetComponent<ScenarioSimple>().enabled; i++) { Frames(1, KeyCode.Return); Frames(10); }
		Assert.True(Until(() => boss.transform.position == boss.initPoint[0].position, 200));
		Assert.True(Until(() => boss.transform.position == boss.roamPoints[0].point[2].position, 200));
		// The boss roams to initPoint[0], then to roam point 2, then lines up with the player's
		// height, showing its shield and hp bar, and fires.
		Assert.True(Until(() => Mathf.Abs(boss.transform.position.y - Player.transform.position.y) < 0.05f, 600));
		Assert.True(boss.shield[0].enabled && boss.hpCanvas.activeSelf);
		Assert.True(Until(() => Bullet.pool.Any(b => b.isEnemy && b.gameObject.activeSelf), 120));

		Assert.True(Shoot(() => boss.hp < 5));
		Frames(30);
		Assert.True(boss.hpBar.transform.localScale.x < 1);
		// Further hits make it retreat, moving to phase 1 with its shield blinking.
		Assert.True(Shoot(() => boss.retreating));
		Assert.Equal(1, boss.phase);
		Assert.True(boss.shieldBlinker[0].enabled);
		// Its retreat lets a cat out on the floor above.
		Assert.True(Until(() => Find("Cat(Clone)"), 120));

		RideUp(8);
		Assert.True(Until(() => !boss.retreating, 300, KeyCode.LeftArrow));
		Assert.Equal(1, Globals.lastCheckPoint);
		// On floor 1 it has 6 hp, it has set checkpoint 1, and hitting it starts ZombieDoor1
		// spawning zombies.
		Assert.Equal(6, boss.hp);
		Assert.True(Shoot(() => boss.hp < 6, 60, KeyCode.LeftArrow));
		var door = Get<ZombieDoor>("ZombieDoor1");
		Assert.True(Until(() => door.spawns[0] != null, 400));
		Assert.NotNull(door.spawns[0].GetComponent<ZombieAI>());
	}

	[Fact]
	public void BossEnding()
	{
		Start(2);
		var boss = Boss;
		Assert.True(Until(() => !boss.retreating, 200, KeyCode.RightArrow));
		// From checkpoint 2, hp 0 sets phase 3 and raises the end wall above 29.9.
		Assert.True(Shoot(() => boss.hp == 0, 200));
		Frames(2);
		Assert.Equal(3, boss.phase);
		var wall = Get<ZombieDoor>("EndWall").door[0];
		Assert.True(Until(() => wall.position.y > 29.9f, 200));
		RideUp(24);

		var end = Find("BossEnd");
		Assert.True(Until(() => end.activeSelf, 600, KeyCode.LeftArrow));
		// The ending's steps are indexed by their order on BossEnd.
		var steps = end.GetComponents<ScenarioBossEnd>();
		Assert.True(boss.GetComponents<AudioSource>()[2].isPlaying);
		Assert.True(Until(() => steps[1].enabled, 200));
		Assert.False(boss.shield[0].enabled);

		// spawned stays null if the door never spawns, and the Contains check then fails.
		var spawned = Until(() => steps[1].syvabexDoor.spawns[0] != null, 200) ? steps[1].syvabexDoor.spawns[0].transform : null;
		Assert.Contains(spawned, CamFollow.me.follow);
		var voice = steps[1].syvabexVoice.gameObject;
		Assert.True(Until(() => voice.activeSelf, 300));
		Assert.False(spawned.gameObject.activeSelf);
		Assert.Equal(24, spawned.position.y - 1, 1);

		var au = steps[2].timemachine.GetComponent<AudioSource>();
		// The time machine plays with pitch between 0.5 and 1, is at 1 by step 3 and stops at 0.5.
		Assert.True(Until(() => au.isPlaying && au.pitch > 0.5f && au.pitch < 1, 60));
		Assert.True(Until(() => steps[3].enabled, 120));
		Assert.Equal(1, au.pitch);
		Assert.True(Until(() => !au.isPlaying, 200));
		Assert.Equal(0.5f, au.pitch);

		Assert.True(Until(() => steps[5].enabled, 60));
		Assert.True(steps[4].elevator.velocity > 0);
		Assert.Empty(CamFollow.me.follow);
		Assert.True(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 5, 300));
		// Scene 5 starts with the checkpoint reset to -1.
		Assert.Equal(-1, Globals.lastCheckPoint);
	}

	[Fact]
	public void CheckpointRestartSkipsFinishedPhases()
	{
		Start(1);
		// Checkpoint 1 skips the intro talk: phase 1, already retreating, toward initPoint[1].
		Assert.Equal(1, Boss.phase);
		Assert.True(Boss.retreating);
		Assert.False(Boss.GetComponent<ScenarioSimple>().enabled);
		Assert.True(Until(() => Boss.transform.position == Boss.initPoint[1].position, 300));

		Start(2);
		Assert.Equal(2, Boss.phase);
		Assert.False(Boss.firstElevatorPanel.activeSelf);
		Assert.True(Boss.retreating);
	}

	[Fact]
	public void Phase2OnlyBatteriesHurtTheBoss()
	{
		Start(2);
		var boss = Boss;
		var charge = boss.transform.Find("charge").GetComponent<SpriteRenderer>();
		Assert.True(Until(() => !boss.retreating, 200, KeyCode.RightArrow));
		// Bullets that reach the boss bounce off with a low-pitched hit and take no hp.
		var hit = boss.GetComponents<AudioSource>()[1];
		Assert.True(Until(() => charge.enabled, 600));
		var battery = Get<BossBattery>("Battery1");
		// Destroying Battery1 drops the boss to 1 hp with a single explosion; after that, shots
		// only lower the hit sound's pitch.
		Assert.True(Shoot(() => battery.hp <= 0, 100));
		Frames(2);
		Assert.Equal(1, boss.hp);
		Assert.Single(Engine.Objects, o => o.name == "Explosion(Clone)");
		Assert.True(Shoot(() => hit.pitch < 1, 100));
		Assert.Equal(1, boss.hp);
	}
}
