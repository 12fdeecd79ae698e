/*
 * Plays scene 3 frame by frame. It checks the shotgun and pistol, the elevator's timing and its
 * emergency return, the hunter cutscene that hands over gun 2, and the factory wipe and holograms.
 * Each test sets Shooter.unlockedGuns or Globals.lastCheckPoint before Load(3), and what the scene
 * starts with follows from them. With two guns unlocked, for example, gun 2 is selected. Flying
 * and X are read-only lookups into the shared bullet pool and the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Level 2 (scene 3): guns, the hunter, the elevator, the factory and the holograms.</summary>
public class Level2Tests : GameTest
{
	/// <summary>
	/// b &amp;&amp; uses Unity's object test, so destroyed pool entries are skipped before
	/// activeSelf is read.
	/// </summary>
	static Bullet[] Flying() => Bullet.pool.Where(b => b && b.gameObject.activeSelf).ToArray();
	static float X(string name) => Find(name).transform.position.x;

	[Fact]
	public void Job05_ShotgunSpreadsAndFliesBack_Pistol_HitsTheWall()
	{
		Shooter.unlockedGuns = 2; // carried over from level 1
		Load(3);
		var shooter = Player.GetComponent<Shooter>();
		Assert.Equal(2, shooter.gun);
		float x = Player.transform.position.x;
		Frames(1, KeyCode.Space);
		var pellets = Flying();
		Assert.Equal(3, pellets.Length);
		Frames(15, KeyCode.RightArrow); // held by noMove: the arrow does nothing, the flyback pushes her back
		Assert.True(Player.transform.position.x < x - 0.6f);
		// The three pellets fly at three different heights, compared after rounding to 2 decimals.
		Assert.Equal(3, pellets.Select(b => Math.Round(b.transform.position.y, 2)).Distinct().Count());
		Frames(30);
		Assert.Empty(Flying());

		// LeftShift switches to gun 1; the following empty frame lets the switch settle before the
		// gun is read.
		Frames(1, KeyCode.LeftShift);
		Frames(1);
		Assert.Equal(1, shooter.gun);
		// Twenty frames of Left face her toward the left wall before the pistol shot.
		Frames(20, KeyCode.LeftArrow);
		Frames(1, KeyCode.Space);
		var bullet = Assert.Single(Flying());
		bool hitFrames = false;
		// Follows the bullet for at most 90 frames, or until it is deactivated, recording whether
		// a bulletHit sprite ever showed.
		for (int i = 0; i < 90 && bullet.gameObject.activeSelf; i++)
		{
			Frames(1);
			hitFrames |= bullet.GetComponent<SpriteRenderer>().sprite.name.StartsWith("bulletHit");
		}
		Assert.True(hitFrames);
		Assert.False(bullet.gameObject.activeSelf);
		Assert.InRange(bullet.transform.position.x, -14.5f, -13.5f); // the left wall's face is at -14
	}

	[Fact]
	public void Job11_ElevatorCarriesPlayerAndZombieUp_EmergencyTriggerSendsItBack()
	{
		Globals.lastCheckPoint = 0;
		Load(3);
		var e = Get<Elevator>("Elevator");
		var panel = Get<SpriteRenderer>("ElevatorPanel");
		var bell = Get<AudioSource>("ElevatorTrigger");
		// The zombie is a spawned clone that rides the lift along with the player.
		var zombie = Get<BodyDynamic2D>("Zombie(Clone)");
		var blink = new HashSet<string>();
		for (int i = 0; i < 60; i++) { Frames(1, KeyCode.RightArrow); blink.Add(panel.sprite.name); }
		Assert.Equal(2, blink.Count); // idle: blinks
		Frames(95, KeyCode.UpArrow, KeyCode.RightArrow); // jump the zombie guarding the lift, land on the trigger
		Frames(5);
		Assert.True(bell.isPlaying);
		Assert.Equal(0, e.velocity); // its delay
		Assert.Equal("panelUp", panel.sprite.name);
		Frames(60);
		Assert.Equal(2, e.velocity);
		Assert.Same(e, Player.onElevator);
		Assert.Same(e, zombie.onElevator);
		Frames(130);
		Assert.Equal(4, e.transform.position.y); // the mid stop
		Assert.Equal(0, e.velocity);
		Frames(180);
		Assert.Equal(8, e.transform.position.y);
		// Riders stand 1 above the cabin, so the top stop at 8 puts them at 9.
		Assert.Equal(9, Player.transform.position.y, 1);
		Assert.Equal(9, zombie.transform.position.y, 1);
		Assert.Equal("panelDown", panel.sprite.name); // waits to return

		Frames(60, KeyCode.RightArrow); // onto the upper floor, then into the emergency trigger
		Assert.Null(Player.onElevator);
		Assert.Equal(8, e.transform.position.y);
		Frames(24, KeyCode.RightArrow);
		Assert.Equal(-2, e.velocity); // sent back long before its 5 s
		Frames(300);
		Assert.Equal(0, e.transform.position.y);
		// The zombie rides back down to y 1, while the player stays on the upper floor.
		Assert.Equal(1, zombie.transform.position.y, 1);
		Assert.True(Player.transform.position.y > 8);
	}

	[Fact]
	public void Job15_HunterRunsInTalksGivesGun2AndRunsOff_DisableIfGunHides()
	{
		Shooter.unlockedGuns = 1;
		Load(3);
		var hunter = Find("Hunter");
		Assert.True(Find("HunterSign").activeSelf);
		// Walking right into the trigger starts the cutscene, with the hunter still more than 5
		// units ahead.
		Frames(120, KeyCode.RightArrow);
		Assert.True(hunter.activeSelf);
		Assert.True(Globals.me.cutsceneCanvas.activeSelf);
		Assert.True(hunter.transform.position.x > Player.transform.position.x + 5);
		Frames(120);
		Assert.InRange(hunter.transform.position.x - Player.transform.position.x, 1.8f, 2.1f);
		Assert.Contains("Whoa there", SpeechBubble.me.text.text);
		// Presses Return and waits 90 frames, up to 20 times, until gun 2 has been given.
		for (int i = 0; i < 20 && Shooter.unlockedGuns < 2; i++) { Frames(1, KeyCode.Return); Frames(90); }
		Assert.Equal(2, Shooter.unlockedGuns);
		Assert.Equal(2, Player.GetComponent<Shooter>().gun);
		// Afterwards he is inactive, beyond x -10 and with his renderer off.
		Assert.False(hunter.activeSelf);
		Assert.True(hunter.transform.position.x < -10); // ran off past the camera limit
		Assert.False(hunter.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(1, Player.transform.localScale.x); // she turned to watch him go (faces left)
		Frames(150);
		Assert.Equal("musicLevel2", Music.me.GetComponent<AudioSource>().clip.name);

		Load(3); // a reload keeps the gun: the hunter's trigger and sign are gone
		Assert.False(Find("HunterTrigger").activeSelf);
		Assert.False(Find("HunterSign").activeSelf);
	}

	[Fact]
	public void Job16_FactoryWipesThroughItsStages_HologramsEmergeAndCollapse()
	{
		// Checkpoint 1 spawns at x 44, just short of the factory.
		Globals.lastCheckPoint = 1;
		Load(3);
		Assert.Equal(44, Player.transform.position.x);
		var f = Find("Factory").GetComponent<ScenarioFactory>();
		Frames(120, KeyCode.RightArrow);
		Assert.True(f.gameObject.activeSelf);
		var box = f.boxBasic.transform;
		var worker = f.rndrWorker[0];
		var holo = Find("Hologram0");
		var stages = new List<string>();
		var workerSprites = new HashSet<string>();
		float last = box.localPosition.x, wipeMax = 0;
		int holds = 0;
		// Steps one frame at a time until Hologram0 appears, at most 900 frames, recording each
		// change of stage, the frames where the box stands still, the largest wipe scale and the
		// worker sprites.
		for (int i = 0; i < 900 && !holo.activeSelf; i++)
		{
			Frames(1);
			float x = box.localPosition.x;
			// A still box must rest on a multiple of workerDist. IEEERemainder is near 0 just
			// below a multiple too: with workerDist 2, x = 3.9999 gives -0.0001, where % would
			// give 1.9999.
			if (x == last) { holds++; Assert.Equal(0, Math.IEEERemainder(x, f.workerDist), 3); }
			last = x;
			wipeMax = Math.Max(wipeMax, f.transition.localScale.x);
			workerSprites.Add(worker.sprite.name);
			string stage = !f.scene.activeSelf ? "hidden" : worker.sprite.name.StartsWith("workerZombie") ? "zombies" : "scene";
			// Adds a stage only when it differs from the last one, so the list shows the order of
			// the stages, not their lengths.
			if (stages.Count == 0 || stages[^1] != stage) stages.Add(stage);
		}
		Assert.Equal(new[] { "hidden", "scene", "zombies", "hidden" }, stages);
		Assert.True(holds > 60);
		Assert.True(wipeMax > 9);
		Assert.True(workerSprites.Count >= 6); // human and zombie frames

		var beam = holo.GetComponent<SpriteRenderer>();
		var gram = Find("Hologram0Gram0");
		var seen = new HashSet<string>();
		var colors = new HashSet<Color>();
		// Over 60 frames the beam passes beam2 into beamSteady1, and the gram's colour takes more
		// than 20 values.
		for (int i = 0; i < 60; i++) { Frames(1); seen.Add(beam.sprite.name); colors.Add(gram.GetComponent<SpriteRenderer>().color); }
		Assert.Equal(1, holo.transform.localScale.y);
		Assert.Contains("beam2", seen);
		Assert.Contains("beamSteady1", seen);
		Assert.Equal(1, gram.transform.localScale.x, 3);
		Assert.True(colors.Count > 20);

		for (int i = 0; i < 600 && !Find("HologramCollapse").activeSelf; i++) Frames(1, KeyCode.RightArrow);
		seen.Clear();
		// if (holo) stops reading the beam once the hologram is destroyed.
		for (int i = 0; i < 90 && holo; i++) { Frames(1); if (holo) seen.Add(beam.sprite.name); }
		Assert.True(!holo);
		Assert.Contains("beam1", seen);
		Assert.Equal(0, gram.transform.localScale.x);
		Frames(150);
		Assert.Equal("musicLevel2", Music.me.GetComponent<AudioSource>().clip.name);
	}

	[Fact]
	public void ElevatorRules_RefusedWhileBusy_SilentTrigger_EmergencyMirrorsDisplace_MustReturn()
	{
		Globals.lastCheckPoint = 0;
		Load(3);
		var e = Get<Elevator>("Elevator");
		// A trigger with an argument is accepted while idle, and a second one is refused while the
		// lift is busy.
		Assert.True(e.Trigger(2));
		Assert.False(e.Trigger());
		Frames(60, KeyCode.RightArrow);
		Frames(95, KeyCode.UpArrow, KeyCode.RightArrow); // through the trigger while it counts down
		// Walking through the trigger while the lift counts down rings no bell.
		Assert.False(Get<AudioSource>("ElevatorTrigger").isPlaying);
		Frames(20);
		Assert.InRange(e.transform.position.y, 1.5f, 3.5f);
		e.EmergencyReturn(); // 8 - displace left to go back: stops at 0, not below
		Frames(150);
		Assert.Equal(0, e.transform.position.y);
		Assert.Equal(0, e.velocity);
		e.EmergencyReturn(); // idle: nothing
		Frames(5);
		Assert.Equal(0, e.velocity);

		// A normal trigger reaches 8 within 310 frames, waits there at least 270 more and is
		// descending 60 frames later.
		Assert.True(e.Trigger());
		Frames(310);
		Assert.Equal(8, e.transform.position.y);
		Frames(270);
		Assert.Equal(8, e.transform.position.y); // waits intervalReturn with an interval of 0
		Frames(60);
		Assert.True(e.transform.position.y < 8);
	}

	[Fact]
	public void HunterSkippedPastItsCheckPoint()
	{
		Globals.lastCheckPoint = 0;
		Load(3);
		// Going left from checkpoint 0 through the hunter's trigger leaves him inactive and gun 2
		// locked.
		Frames(220, KeyCode.LeftArrow); // back through his trigger
		Assert.True(Player.transform.position.x < 3);
		Assert.False(Find("Hunter").activeSelf);
		Assert.False(Globals.me.cutsceneCanvas.activeSelf);
		Assert.Equal(1, Shooter.unlockedGuns);
	}
}
