/*
 * Plays level 1's scripted stretch from its checkpoints: the policeman's cutscene, the gun he
 * hands over, background props, trigger switches, a checkpoint-dependent toggle and zombie traps.
 * At sets the checkpoint between two loads of scene 2, Walk holds an arrow until the player passes
 * a target x or a cutscene canvas opens, and PressUntil taps Return until a condition holds.
 * Zombies counts only clones past x 80.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Level 1's scripted part: the policeman's steps and gun, zombie traps, switches and props.</summary>
public class Level1ScriptTests : GameTest
{
	/// <summary>Starts level 1 at one of its checkpoints, the way a respawn does.</summary>
	static void At(string checkPoint)
	{
		// The first load, with no frames, only makes the checkpoint transforms findable; the
		// second respawns at the chosen one. A name not in checkPoints gives -1.
		Load(2, 0);
		Globals.lastCheckPoint = Array.IndexOf(Globals.me.checkPoints, Find(checkPoint).transform);
		Load(2);
	}

	/// <summary>Runs toward x holding an arrow until the player passes it or a cutscene holds her.</summary>
	static void Walk(float x)
	{
		var key = x > Player.transform.position.x ? KeyCode.RightArrow : KeyCode.LeftArrow;
		// Stops at whichever comes first: crossing x in the held direction, an open cutscene
		// canvas or 1200 frames; from x 60 toward 72 it holds RightArrow while x is below 72.
		for (int i = 0; i < 1200 && (key == KeyCode.RightArrow) == (Player.transform.position.x < x) && !Globals.me.cutsceneCanvas.activeSelf; i++) Frames(1, key);
	}

	/// <summary>Presses Return every half second until done.</summary>
	static void PressUntil(Func<bool> done)
	{
		// One press and 29 idle frames make 30 frames a try, up to 200 tries; the final assert
		// fails the test if done never holds.
		for (int i = 0; i < 200 && !done(); i++) { Frames(1, KeyCode.Return); Frames(29); }
		Assert.True(done());
	}

	static int Zombies => Engine.Objects.Count(g => g.name == "Zombie(Clone)" && g.transform.position.x > 80);
	static GameObject LastZombie => Engine.Objects.Last(g => g.name == "Zombie(Clone)");

	[Fact]
	public void ScriptedStepsSteerMoveAndWaitForKey()
	{
		At("CheckPointCop");
		// Components are indexed in their order on the object; here steps[2] runs first, then
		// steps[1], then steps[0].
		var steps = Find("CopSteps").GetComponents<ScenarioHC>();
		Walk(72);
		Assert.True(Find("CopSteps").activeSelf);
		Frames(30);
		Assert.True(ScenarioHC.PlayerManipulation && Player.transform.position.x > 73);
		for (int i = 0; i < 200 && steps[2].enabled; i++) Frames(1);
		Frames(1);
		// The crossing limit ends the 4 s step just past x 80 and hands over to the next.
		Assert.InRange(Player.transform.position.x, 80, 80.5f);
		Assert.True(steps[1].enabled && Find("Siren").activeSelf);
		Frames(150);
		Assert.InRange(Find("Policeman").transform.position.x, 85.8f, 86);
		Frames(60);
		Assert.True(Find("CopEmote").activeSelf && Find("arrow").activeSelf);
		Frames(120);
		Assert.True(steps[0].enabled && !Get<ScenarioSimple>("CopSteps").enabled);
		Frames(1, KeyCode.Return);
		Assert.False(steps[0].enabled);
		Assert.True(Get<ScenarioSimple>("CopSteps").enabled);
		// Return ends the key-waiting step and re-enables the simple scenario, with her near x
		// 80.1.
		Assert.Equal(80.1f, Player.transform.position.x, 1);

		// A KO while she is steered leaves the scene; the reload's fade-in does not steer her.
		At("CheckPointCop");
		Walk(72);
		Player.hp = 0;
		// Wait for the reload's fade-in; its next 70 frames must not move her.
		Assert.True(Until(() => Transitions.inProgress > 0, 300));
		float x = Player.transform.position.x;
		Frames(70);
		Assert.Equal(x, Player.transform.position.x);
	}

	[Fact]
	public void PolicemanGivesGunOneAndDisableIfGunHidesHisScene()
	{
		At("CheckPointCop");
		Walk(72);
		var gun = Find("CopGun").transform;
		float gunToPlayer = 99;
		PressUntil(() =>
		{
			// The gun object is destroyed once handed over, so its Unity bool check guards the
			// read; its closest approach must be under 1.
			if (gun) gunToPlayer = Mathf.Min(gunToPlayer, Mathf.Abs(gun.position.x - Player.transform.position.x));
			return Shooter.unlockedGuns == 1;
		});
		Assert.True(gunToPlayer < 1 && !gun);
		Assert.Equal(1, Player.GetComponent<Shooter>().gun);
		Assert.True(Player.GetComponent<PlayerAnim>().enabled && Find("AmbulanceLight").activeSelf);
		Assert.False(LastZombie.GetComponent<ZombieAI>().blind);

		// Reloading at the same checkpoint hides the cop scene and keeps gun 1 selected.
		Load(2);
		Assert.False(Find("CopScene").activeSelf);
		Assert.Equal(1, Player.GetComponent<Shooter>().gun);
	}

	[Fact]
	public void PropsAnimateBlinkScrollFaceThePlayerAndHide()
	{
		At("CheckPointCop");
		var sign = Get<SpriteRenderer>("NeonSign");
		// Counting distinct sprites over 40 frames shows the neon sign cycling through three.
		var frames = Enumerable.Range(0, 40).Select(_ => { Frames(1); return sign.sprite.name; }).Distinct().Count();
		Assert.Equal(3, frames);
		var cloud = Find("StreetCloud").transform;
		// Recomputes the cloud's x from the same time: PingPong at a quarter speed, slow in the
		// first half and fast in the second; t 0.25 gives 66 + 4 × 0.1 = 66.4, t 0.75 gives 66 + 4
		// × 0.6 = 68.4.
		float t = Mathf.PingPong(Time.time * 0.25f, 1);
		Assert.Equal(66 + 4 * (t < 0.5f ? 0.4f * t : 0.2f + 1.6f * (t - 0.5f)), cloud.position.x, 3);
		// The crow faces one way (-1) until she reaches x 69, then turns; the butterflies go by x
		// 72.
		Assert.Equal(-1, Find("StreetCrow").transform.localScale.x);
		Assert.True(Find("Butterflies").activeSelf);
		Walk(69);
		Assert.Equal(1, Find("StreetCrow").transform.localScale.x);
		Assert.True(Find("Butterflies").activeSelf);
		Walk(72);
		Assert.False(Find("Butterflies").activeSelf);
		var smoke = Get<SpriteRenderer>("Smoke");
		Assert.True(smoke.enabled && smoke.gameObject.activeSelf);
		// The smoke renderer is off within 31 frames and the object is destroyed 20 frames later,
		// seen through its Unity bool check.
		Frames(31);
		Assert.False(smoke.enabled);
		Assert.True(smoke);
		Frames(20);
		Assert.False(smoke);
		for (int i = 0; i < 200 && !Find("Siren").activeSelf; i++) Frames(1);
		var siren = Get<SpriteRenderer>("Siren");
		// Sampling 30 frames must see the siren both shown and hidden.
		var shown = Enumerable.Range(0, 30).Select(_ => { Frames(1); return siren.enabled; }).ToList();
		Assert.Contains(true, shown);
		Assert.Contains(false, shown);
	}

	[Fact]
	public void TriggersToggleDeactivateRunScenarioWithSoundsAndFireOnce()
	{
		At("CheckPointSwitches");
		// Each switch fires as she walks past it; the radio's scenario puts its bubble at x 118.
		Walk(114.2f);
		Assert.True(Find("LampLight").activeSelf);
		Assert.True(Get<AudioSource>("LampSwitch").isPlaying);
		Walk(115.7f);
		Assert.False(Find("Barricade").activeSelf);
		Assert.True(Get<AudioSource>("BarricadeTrigger").isPlaying);
		Walk(117);
		Frames(1);
		Assert.True(Get<ScenarioSimple>("Radio").enabled && Get<AudioSource>("RadioTrigger").isPlaying);
		Frames(10);
		Assert.Equal(118, SpeechBubble.me.transform.position.x);
		PressUntil(() => !Get<ScenarioSimple>("Radio").enabled);
		Frames(60);
		// Back and forth: the lamp goes off, the barricade stays off and silent, the radio is used up.
		Walk(113);
		Assert.False(Find("LampLight").activeSelf);
		Assert.True(Get<AudioSource>("LampSwitch").isPlaying);
		Assert.False(Get<AudioSource>("BarricadeTrigger").isPlaying || Find("Barricade").activeSelf);
		Walk(117.5f);
		Assert.False(Get<ScenarioSimple>("Radio").enabled || Get<AudioSource>("RadioTrigger").isPlaying);
		Assert.True(Find("LampLight").activeSelf);
	}

	[Fact]
	public void TogglerAutoActsOnlyInsideItsCheckPointRange()
	{
		// Only the gun checkpoint turns the ambulance light on at load; the checkpoints before and
		// after it leave it off.
		foreach (var (cp, on) in new[] { ("CheckPointCop", false), ("CheckPointGun", true), ("CheckPointSwitches", false) })
		{
			At(cp);
			Assert.Equal(on, Find("AmbulanceLight").activeSelf);
		}
	}

	[Fact]
	public void TrapsRaiseOneZombieEachOnTheirTimerOrWhenEntered()
	{
		// Past the street trap one zombie rises every 30 frames up to three while the cutscene
		// canvas shows; 40 frames later the scenario ends and the trap object is gone.
		At("CheckPointGun");
		Walk(98);
		Frames(1);
		var scene = Get<ScenarioZombieTraps>("StreetTraps");
		Assert.Equal(0, Zombies);
		foreach (int n in new[] { 1, 2, 3 })
		{
			Frames(30);
			Assert.Equal(n, Zombies);
			Assert.True(LastZombie.GetComponent<ZombieAnim>().rising);
		}
		Assert.True(scene.enabled && Find("CutsceneCanvas").activeSelf);
		Frames(40);
		Assert.False(scene.enabled);
		Assert.Equal(3, Zombies);
		Assert.Null(Find("StreetTrap"));

		At("CheckPointSwitches");
		// The pit trap raises its zombie only when she walks back to x 110.5, and crossing it
		// again raises no second one.
		Walk(111.5f);
		Assert.Equal(0, Zombies);
		Walk(110.5f);
		Frames(20);
		Assert.Equal(1, Zombies);
		Assert.True(LastZombie.GetComponent<ZombieAnim>().rising);
		Assert.Null(Find("PitTrap"));
		Walk(113);
		Walk(109);
		Frames(30);
		Assert.Equal(1, Zombies);
	}
}
