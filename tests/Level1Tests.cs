/*
 * Plays scene 2 one frame at a time with simulated key presses. It checks running, jumping and the
 * camera, the water, the NPC talk, the cat, the hearts display, zombies, checkpoints and the level
 * exit against positions, sprites and audio. Each test sets the static carry-over values first and
 * only then loads the scene: Globals.lastCheckPoint, Platformer2D.lastHp and Shooter.unlockedGuns.
 * Begin does this for the checkpoint. Jump, Reach and Changes wrap the base class's Frames and
 * Until, so a test reads as inputs followed by assertions. Ranges and frame counts are tuned to
 * the level layout, so moving one object can shift several of them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using K = UnityEngine.KeyCode;

/// <summary>Scene 2, level 1, up to x = 60: started fresh or, as after a KO, at a checkpoint.</summary>
public class Level1Tests : GameTest
{
	/// <summary>
	/// Short aliases for the arrow keys that the movement tests hold.
	/// </summary>
	const K R = K.RightArrow, L = K.LeftArrow, Up = K.UpArrow;

	/// <summary>Loads level 1 at a checkpoint, -1 for its start.</summary>
	static void Begin(int checkPoint = -1)
	{
		// Set before Load so the new scene spawns from it; Begin(0), for example, starts the
		// player at (33, 1, 0).
		Globals.lastCheckPoint = checkPoint;
		Load(2);
	}

	/// <summary>Runs frames holding keys until the condition holds; fails if it never does.</summary>
	static void Reach(Func<bool> done, int max, params K[] keys) => Assert.True(Until(done, max, keys));

	/// <summary>
	/// Read through Player on every call, so after a KO respawn it follows the new player object
	/// rather than the one that fell.
	/// </summary>
	static Vector3 Pos => Player.transform.position;
	/// <summary>
	/// Gives the sprite asset's name; animation frames carry suffixes such as playerWalkGun0_,
	/// which is why most checks match a prefix.
	/// </summary>
	static string Sprite(string name) => Get<SpriteRenderer>(name).sprite.name;

	/// <summary>Jumps holding Up for the given frames, going dir; returns the peak height.</summary>
	static float Jump(int hold, params K[] keys)
	{
		// Starts at the current height, so a jump that never rises returns the starting y.
		float peak = Pos.y;
		// Runs at least 10 frames, so the player is off the ground before grounded can end the
		// loop, and at most 200. Jump(4) holds Up for frames 0 to 3 only, but the loop still runs
		// until landing.
		for (int i = 0; i < 200 && (i < 10 || !Player.grounded); i++)
		{
			// Up is added only for the first hold frames, while the other keys are held for the
			// whole jump; Jump(60, R) therefore also moves right.
			Frames(1, i < hold ? keys.Append(Up).ToArray() : keys);
			peak = Math.Max(peak, Pos.y);
			// Frame 12 falls after the 10-frame minimum; a jump that has already landed ends the
			// loop before this check runs.
			if (i == 12) Assert.StartsWith("playerJump", Sprite("Player"));
		}
		return peak;
	}

	/// <summary>
	/// Running right faces the player with localScale.x -1 and the camera tracks her x. Walking
	/// left stops the camera at the left limit and shows the right arrow.
	/// </summary>
	[Fact]
	public void RunJumpAndCamera()
	{
		Begin();
		var cam = Find("Camera").transform;
		Frames(30, R);
		Assert.InRange(Pos.x, 2.3f, 2.6f);
		Assert.Equal(-1, Player.transform.localScale.x);
		Assert.StartsWith("playerWalkGun0_", Sprite("Player"));
		Assert.Equal(Pos.x, cam.position.x, 3);
		// Background parallax: the texture offset is the camera x times 0.05, wrapped to below 1.
		// With the camera at 2.5 the offset is 0.125.
		Assert.Equal(cam.position.x * 0.05f % 1, Get<SpriteRenderer>("Background").material.mainTextureOffset.x, 4);
		Frames(40, R);
		Assert.InRange(Pos.x, 4.45f, 4.5f);
		// The full jump holds Up for all of its rise; the 4-frame tap must peak lower, between 1.5
		// and 3.
		float full = Jump(60), half = Jump(4);
		Assert.InRange(full, 4.1f, 4.4f);
		Assert.InRange(half, 1.5f, 3f);
		Assert.Equal(1.01f, Pos.y, 2);
		Frames(20);
		Assert.StartsWith("playerIdleGun0_", Sprite("Player"));
		Assert.False(Find("ArrowRight").activeSelf);
		Reach(() => Pos.x < -9.4f, 300, L);
		Assert.Equal(1, Player.transform.localScale.x);
		// The camera stops at -10 + 5·16/9 ≈ -1.111 while the player walks on to about -9.5.
		Assert.Equal(-10 + 5 * 16f / 9, cam.position.x, 3);
		Assert.True(Find("ArrowRight").activeSelf);
		Frames(10, L);
		Assert.InRange(Pos.x, -9.5f, -9.45f);
	}

	/// <summary>
	/// The first jump lands short of the water, and tile 2 then changes at most once in 30 frames.
	/// The second jump lands in the water, which makes one splash, raises the volume and animates
	/// the tile under her. After 120 quiet frames the sound is off and tile 2 is calm again.
	/// </summary>
	[Fact]
	public void WaterSplashesAndSettles()
	{
		Begin();
		Jump(60, R);
		var tile = Get<SpriteRenderer>("WaterTile2");
		var au = Get<AudioSource>("Water");
		Assert.InRange(Changes(tile, 30), 0, 1);
		Jump(60, R);
		Assert.InRange(Pos.x, 10.5f, 17.5f);
		Assert.Single(Engine.Objects, g => g.name == "Splash(Clone)");
		Assert.True(au.volume > 0.5f);
		// Picks the tile under the player: at x = 13.7, (int)(13.7 - 10) gives WaterTile3.
		Assert.InRange(Changes(Get<SpriteRenderer>("WaterTile" + (int)(Pos.x - 10)), 30), 4, 7);
		Frames(120);
		Assert.Equal(0, au.volume);
		Assert.InRange(Changes(tile, 30), 0, 1);
	}

	/// <summary>How often the sprite changes in the next frames.</summary>
	static int Changes(SpriteRenderer r, int frames)
	{
		// Compares the sprite reference before and after each frame, so the count is at most
		// frames. A sprite swapping every 5 frames gives 6 over 30.
		int n = 0;
		for (int i = 0; i < frames; i++)
		{
			var s = r.sprite;
			Frames(1);
			if (r.sprite != s) n++;
		}
		return n;
	}

	[Fact]
	public void TalkToNpc()
	{
		Begin();
		// A bubble already active in the scene waits for its first line without error; the talk uses it.
		Engine.Build(() => UnityEngine.Object.Instantiate(Prefabs.speechBubble));
		var npc = Find("NPC").transform;
		var prompt = Find("NPCPrompt(Clone)");
		// Index 0 drives the first talk and index 1 the repeat talk, as the asserts below use
		// them.
		var first = npc.GetComponents<ScenarioSimple>();
		Jump(60, R);
		Reach(() => Pos.x > 13, 100, R);
		Jump(60, R);
		Assert.False(prompt.activeSelf);
		Jump(60, R);
		Reach(() => prompt.activeSelf, 100, R);
		Assert.InRange(Pos.x, 27, 29);
		// With the prompt showing, Return starts the talk: the player turns toward the NPC and her
		// target velocity drops to 0.
		Frames(1, K.Return);
		Assert.True(first[0].enabled);
		Assert.Equal(-1, Player.transform.localScale.x);
		Assert.Equal(0, Player.targetVelocity);
		Frames(10);
		var bubble = SpeechBubble.me;
		Assert.Equal(1, Engine.Objects.Count(g => g.name == "SpeechBubble(Clone)"));
		Assert.Equal("musicNPC", Music.changeClip.name);
		Assert.Equal(-1, npc.localScale.x);
		Assert.Equal("npcWave", Sprite("NPC"));
		Assert.False(npc.GetComponent<PropAnim>().enabled);
		Assert.False(bubble.isComplete);
		// After 10 frames the line is only partly typed; the next Return completes it, and the
		// Return after that moves to the following line.
		Assert.StartsWith("<color=black>Oh, h", bubble.text.text);
		Assert.Equal(29, bubble.transform.position.x, 3);
		Frames(1, K.Return);
		Assert.Equal("<color=black>Oh, hello there!</color>", bubble.text.text);
		// An empty frame between two Return presses.
		Frames(1);
		Frames(1, K.Return);
		Assert.Equal("Have you seen my cat?", bubble.text.text);
		// The bubble moves to whoever speaks, here the player's x.
		Assert.Equal(Pos.x, bubble.transform.position.x, 3);
		Assert.Equal("playerAsk", Sprite("Player"));
		Assert.False(Player.GetComponent<PlayerAnim>().enabled);
		Frames(60);
		Assert.Equal("musicNPC", Music.me.GetComponent<AudioSource>().clip.name);
		Frames(1, K.Return);
		Frames(1);
		Assert.True(Player.GetComponent<PlayerAnim>().enabled);
		Assert.Equal("npcPoint", Sprite("NPC"));
		Assert.False(Get<PropAnim>("Sign").enabled);
		Frames(1, K.Return);
		Frames(1);
		Frames(1, K.Return);
		Frames(80);
		Assert.False(first[0].enabled);
		Assert.True(Get<PropAnim>("Sign").enabled);
		Assert.True(npc.GetComponent<PropAnim>().enabled);
		Assert.Equal("musicLevel1", Music.me.GetComponent<AudioSource>().clip.name);
		Assert.False(bubble.gameObject.activeSelf);
		// The talk is repeated twice, started once by the prompt and Space; each time the second
		// scenario shows its line and closes within four Return presses.
		for (int talk = 0; talk < 2; talk++)
		{
			Reach(() => prompt.activeSelf, 10);
			Frames(1, K.Space);
			Frames(10);
			Assert.True(first[1].enabled);
			// The colour tags are stripped so the text compares the same whether or not they are
			// present.
			Assert.Equal("Go on, east!", bubble.text.text.Replace("<color=black>", "").Replace("</color>", ""));
			for (int i = 0; i < 4 && first[1].enabled; i++) { Frames(1, K.Return); Frames(1); }
			Assert.False(first[1].enabled);
		}
		var spot = Get<ScenarioSimple>("CatSpotted");
		Reach(() => spot.enabled, 100, R);
		// Forty-five more frames of Right leave her within 30 to 30.3, held near where CatSpotted
		// fired.
		Frames(45, R);
		Assert.InRange(Pos.x, 30, 30.3f);
		Assert.Equal("<color=black>Is that my cat over there?!</color>", bubble.text.text);
	}

	[Fact]
	public void CatMeowsAndPets()
	{
		// She starts at 3 hp so that petting the cat can be seen raising it to 5.
		Platformer2D.lastHp = 3;
		Begin(0);
		var cat = Get<Cat>("Cat");
		var au = cat.GetComponent<AudioSource>();
		Frames(5);
		Assert.Equal(0, cat.phase);
		Reach(() => cat.phase == 1, 10, R);
		Assert.InRange(Pos.x, 33f, 33.2f);
		Assert.StartsWith("sfxMeow", au.clip.name);
		Assert.Equal(-1, cat.transform.localScale.x);
		Reach(() => Player.petting, 100, R);
		// Petting places her exactly at 37.25 facing right, and holding Right for the next 60
		// frames does not move her.
		Assert.Equal(new Vector3(37.25f, 1, 0), Pos);
		Assert.Equal(-1, Player.transform.localScale.x);
		Frames(60, R);
		Assert.Equal(37.25f, Pos.x, 3);
		Assert.Equal(2, cat.phase);
		Assert.Equal("sfxPurr", au.clip.name);
		Assert.Equal(3, Player.hp);
		Frames(65, R);
		Assert.False(Player.petting);
		Assert.Equal(5, Player.hp);
		var hearts = Find("HeartsParticles").transform;
		// The heal shows as 16 active children of HeartsParticles.
		Assert.Equal(16, Enumerable.Range(0, hearts.childCount).Count(i => hearts.GetChild(i).gameObject.activeSelf));
		// Leaving to below 29.5 and coming back makes the cat meow again at the same spot.
		Reach(() => Pos.x < 29.5f, 200, L);
		Frames(60);
		Reach(() => cat.phase == 1, 200, R);
		Assert.InRange(Pos.x, 33f, 33.2f);
	}

	[Fact]
	public void HeartsBlinkThenChange()
	{
		Platformer2D.lastHp = 3;
		Begin(0);
		var hearts = Get<HeartsDisplay>("HUD").heart;
		// Encodes the display as one letter per heart: F full, E empty, B any other sprite (a
		// blink frame).
		string Shown() => string.Concat(hearts.Select(h => h.sprite.name == "heartFull" ? "F" : h.sprite.name == "heartEmpty" ? "E" : "B"));
		Frames(35);
		// Starting from lastHp 3 shows three full and two empty hearts.
		Assert.Equal("FFFEE", Shown());
		Reach(() => Player.hp == 5, 200, R);
		Frames(12);
		// Twelve frames after the heal all hearts blink, and after 120 more they are all full.
		Assert.Equal("BBBBB", Shown());
		Frames(120);
		Assert.Equal("FFFFF", Shown());
		Reach(() => Player.hp == 0, 300, R);
		// The display lags hp: still full on the frame hp reaches 0 and empty two frames later; it
		// refills on respawn.
		Assert.Equal("FFFFF", Shown());
		Frames(2);
		Assert.Equal("EEEEE", Shown());
		Reach(() => Shown() == "FFFFF", 20);
		Frames(80);
		Assert.Equal("EEEEE", Shown());
	}

	[Fact]
	public void ZombiesTurnSeeChaseAndDie()
	{
		// Begin(1) with gun 1 unlocked starts near x 42, between the two zombies.
		Shooter.unlockedGuns = 1;
		Begin(1);
		var a = Get<ZombieAI>("ZombieA");
		var b = Get<ZombieAI>("ZombieB");
		Frames(10);
		Assert.True(a.GetComponent<BodyDynamic2D>().grounded);
		Assert.Equal(1, a.transform.position.y, 1);
		float dir = a.lastDir;
		// Waits up to 700 frames for ZombieA to turn; its localScale.x then equals lastDir.
		Reach(() => a.lastDir != dir, 700);
		Assert.Equal(a.lastDir, a.transform.localScale.x);
		Reach(() => a.lastDir == -1, 700);
		Frames(45);
		// Once A faces -1, walking right gets it surprised: the child sprite shows and A stands
		// still, then chases at -2 seventy frames later.
		Reach(() => a.surpriseTimer > 0, 60, R);
		Assert.True(Find("ZombieA").transform.GetChild(0).GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(0, a.GetComponent<BodyDynamic2D>().targetVelocity);
		Frames(70);
		Assert.Equal(-2, a.GetComponent<BodyDynamic2D>().targetVelocity);
		Reach(() => a.hp <= 0, 300);
		Assert.True(a.transform.position.y < -6);
		// !a uses Unity's object test, which is true once the GameObject has been destroyed.
		Reach(() => !a, 300);

		Reach(() => b.hp == 2, 60, K.Space);
		Reach(() => b.hp <= 0, 60, K.Space);
		Frames(2);
		// Two frames after the fatal shot B is on the DeadZombie layer and shows a hurt sprite,
		// still at y 1, before it is removed.
		Assert.Equal(Kit.DeadZombie, b.gameObject.layer);
		Assert.StartsWith("zombieHurt", Sprite("ZombieB"));
		Assert.Equal(1, b.transform.position.y, 1);
		Reach(() => !b, 100);
		Assert.Equal(5, Player.hp);
	}

	[Fact]
	public void ZombieTouchHurtsOnlyWhileAlive()
	{
		Shooter.unlockedGuns = 1;
		Begin(1);
		var a = Get<ZombieAI>("ZombieA");
		Frames(28, R);
		Jump(6, R);
		Assert.InRange(Pos.x, 47.5f, 50f);
		// A is shot dead but kept in the scene (Assert.True(a)), and walking through it leaves hp
		// at 5.
		Reach(() => a.hp <= 0, 120, K.Space);
		Reach(() => Pos.x > a.transform.position.x, 60, R);
		Assert.True(a);
		Assert.Equal(5, Player.hp);
		// The next contact costs one hp, stuns her, gives more than 2 of invincibility and knocks
		// her back at -4 and upward.
		Reach(() => Player.hp < 5, 200, R);
		Assert.Equal(4, Player.hp);
		Assert.True(Player.stunned > 0 && Player.invincible > 2);
		Assert.Equal(-4, Player.targetVelocity);
		Assert.True(Player.velocity.y > 0);
		var rndr = Player.GetComponent<SpriteRenderer>();
		// Invincibility blinks the renderer off and on, and 100 more frames of Right take no
		// further hp.
		Reach(() => !rndr.enabled, 60);
		Reach(() => rndr.enabled, 30);
		Frames(100, R);
		Assert.Equal(4, Player.hp);
	}

	[Fact]
	public void KoRespawnsAtCheckPoint()
	{
		Begin(0);
		// Checkpoint 0 spawns at (33, 1, 0) with invincibility already running.
		Assert.Equal(new Vector3(33, 1, 0), Pos);
		Assert.True(Player.invincible > 0);
		Reach(() => Globals.lastCheckPoint == 1, 400, R);
		Assert.InRange(Pos.x, 41, 42);
		Reach(() => Player.hp == 0, 200, R);
		var old = Player;
		Assert.True(Pos.y < -6);
		Frames(160);
		// After the fall a transition of -1 is running 160 frames on.
		Assert.Equal(-1, Transitions.inProgress);
		// Waits until a platformer exists again and is a different object from the one that fell.
		Reach(() => Platformer2D.list.Count > 0 && Player != old, 100);
		Assert.Equal(42, Pos.x);
		Assert.Equal(5, Player.hp);
		Assert.True(Player.invincible > 2);
		Frames(10);
		// Ten frames after the respawn the transition is 1 and the wipe uses wipeUp.
		Assert.Equal(1, Transitions.inProgress);
		Assert.Equal("wipeUp", Get<SpriteMask>("Wipe").sprite.name);
		Reach(() => Pos.x < 30, 500, L);
		// Walking back past the cat scene after a respawn replays neither CatSpotted nor the
		// cutscene canvas.
		Assert.False(Get<ScenarioSimple>("CatSpotted").enabled);
		Assert.False(Globals.me.cutsceneCanvas.activeSelf);
	}

	[Fact]
	public void CheckPointsOnlyMoveForward()
	{
		Begin(1);
		// From checkpoint 1, walking back below x 32 and forward past 33.5 keeps lastCheckPoint at
		// 1.
		Reach(() => Pos.x < 32, 400, L);
		Assert.Equal(1, Globals.lastCheckPoint);
		Reach(() => Pos.x > 33.5f, 200, R);
		Assert.Equal(1, Globals.lastCheckPoint);
	}

	[Fact]
	public void LevelExitCarriesHpAndGuns()
	{
		// Loaded once to read the checkpoint count, then loaded again with the last checkpoint and
		// the carried values in place.
		Load(2);
		Globals.lastCheckPoint = Globals.me.checkPoints.Length - 1;
		Shooter.unlockedGuns = 1;
		Platformer2D.lastHp = 3;
		Load(2);
		Reach(() => Pos.x > 128.5f, 1000, R);
		Frames(30);
		Assert.True(Pos.x > 130);
		Assert.Equal(-1, Transitions.inProgress);
		// The exit runs the transition at -1 with the wipe mirrored (scale x -1).
		Assert.Equal(-1, Find("Wipe").transform.localScale.x);
		Reach(() => SceneManager.GetActiveScene().buildIndex == 3, 100);
		// Scene 3 starts with the hp and gun count the player had at the exit.
		Assert.Equal(3, Platformer2D.lastHp);
		Assert.Equal(1, Shooter.unlockedGuns);
	}

	[Fact]
	public void DropOnGroundPlacesOnTerrain()
	{
		Load(2);
		// The placed objects stand on terrain: NPC and zombie at y 1, cat at 0.5, and the zombie's
		// body is not kinematic.
		Assert.Equal(1, Find("NPC").transform.position.y);
		Assert.Equal(0.5f, Find("Cat").transform.position.y);
		var z = Get<Rigidbody2D>("ZombieB");
		Assert.Equal(1, z.position.y);
		Assert.False(z.isKinematic);
		var err = Console.Error;
		// Console.Error is captured to check the logged message, and restored before the asserts
		// so their output goes back to the normal stream.
		var log = new System.IO.StringWriter();
		Console.SetError(log);
		var t = Find("Sign").transform;
		t.position = new Vector3(23, 3, 0);
		// Dropped from (23, 3) with Vector2.zero as the second argument, the sign stays at y 3 and
		// "drop failed" is logged.
		Globals.DropOnGround(t, Vector2.zero);
		Console.SetError(err);
		Assert.Equal(3, t.position.y);
		Assert.Contains("drop failed", log.ToString());
	}
}
