/*
 * Builds the objects every scene shares and, for playable levels, adds the player, the HUD and the
 * camera's follow. Scene creates the camera, the Globals object with its pause handler and bullet
 * settings, the transition wipe, the looping music and the scaled UI canvas. It returns them in a
 * Level so later builders can attach to them. LevelScene calls Scene first, then hangs the follow
 * limits, parallax background, player, hearts display and touch controls on those objects. Player,
 * Anims, Cat and CheckPoint each build one piece that the scene builders place.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>What every scene from 1 holds, and in levels the player, the HUD and the camera's follow.</summary>
public class Level
{
	/// <summary>
	/// Scene fills camera, cutsceneCanvas, canvas, globals and pause; hud, camFollow, player and
	/// the two limits stay null unless LevelScene runs.
	/// </summary>
	public GameObject camera, cutsceneCanvas, canvas, hud;
	public Globals globals;
	public PauseHandler pause;
	public CamFollow camFollow;
	public Platformer2D player;
	public Transform lumitDL, lumitUR;
}

public static class Common
{
	/// <summary>Camera with the cutscene canvas, Globals with PauseHandler, Transitions, Music and the canvas.</summary>
	public static Level Scene(string music)
	{
		var lv = new Level();
		lv.camera = Kit.Obj("Camera", null, 0, 1);
		// Kit.Obj leaves everything at z 0, so z -10 puts the camera in front of the sprites; x
		// and y repeat the ones just given.
		lv.camera.transform.position = new Vector3(0, 1, -10);
		var cam = lv.camera.Add<Camera>();
		// The cutscene canvas starts inactive and is parented to the camera, so it moves with the
		// view.
		lv.cutsceneCanvas = Kit.Obj("CutsceneCanvas", lv.camera.transform, 0, 0, false);
		Kit.Obj("arrow", lv.cutsceneCanvas.transform, 7, -4).Sprite("arrow");

		var g = Kit.Obj("Globals");
		lv.globals = g.Add<Globals>();
		lv.pause = g.Add<PauseHandler>();
		g.Audio("sfxClick", 0.2f);
		lv.pause.pausemenuPrefab = Prefabs.pauseMenu;
		lv.pause.pauseInterceptors = new PauseMenu[0];
		var gl = lv.globals;
		gl.cam = cam;
		// This empty list is replaced with the HUD when LevelScene runs.
		gl.guiObjects = new GameObject[0];
		gl.npcPromptPrefab = Prefabs.npcPrompt;
		gl.speechBubblePrefab = Prefabs.speechBubble;
		gl.bulletPrefab = Prefabs.bullet;
		gl.sprBulletNormal = Kit.Sprs("bulletNormal", 2);
		gl.sprBulletHit = Kit.Sprs("bulletHit", 3);
		gl.sprBulletEnemy = Kit.Sprs("bulletEnemy", 2);
		gl.sprBulletEnemyHit = Kit.Sprs("bulletEnemyHit", 3);
		// The chained assignments give both bullet kinds the same values: 10 for the flying
		// sprites and 15 for the hit sprites.
		gl.speedBulletNormal = gl.speedBulletEnemy = 10;
		gl.speedBulletHit = gl.speedBulletEnemyHit = 15;
		// Each 1 << layer sets that layer's bit. With Terrain 8, ZombieLayer 10 and BossLayer 12,
		// player bullets get 256 + 1024 + 4096 = 5376. Enemy bullets hit terrain and PlayerLayer
		// 9, giving 256 + 512 = 768.
		gl.bulletTargets = 1 << Kit.Terrain | 1 << Kit.ZombieLayer | 1 << Kit.BossLayer;
		gl.bulletEnemyTargets = 1 << Kit.Terrain | 1 << Kit.PlayerLayer;
		gl.checkPoints = new Transform[0];
		gl.splashPrefab = Prefabs.splash;
		gl.validLevelMin = 2;
		gl.validLevelMax = 4;
		// Kit.Clip keeps one clip per name and the first call fixes its length, so this is the
		// same clip object the Music source gets below.
		gl.changeMusic = Kit.Clip(music, 120);

		var t = Kit.Obj("Transitions");
		var tr = t.Add<Transitions>();
		// The wipe's SpriteMask sits on an inactive child of the camera, so it stays in the
		// camera's view wherever the camera moves.
		var wipe = Kit.Obj("Wipe", lv.camera.transform, 0, 0, false);
		tr.mask = wipe.Add<SpriteMask>();
		tr.sprUp = Kit.Spr("wipeUp");
		tr.sprRight = Kit.Spr("wipeRight");

		var m = Kit.Obj("Music");
		var au = m.Audio(music, 120);
		au.loop = true;
		m.Add<Music>();

		lv.canvas = Kit.UI("Canvas", null, 0, 0, 1280, 720);
		lv.canvas.Add<Canvas>();
		var scaler = lv.canvas.Add<CustomCanvasScaler>();
		scaler.referenceResolution = new Vector2(1280, 720);
		scaler.matchWidthOrHeight = 0.5f;
		var letterbox = lv.canvas.Add<LetterboxResizer>();
		var boxL = Kit.UI("BoxL", lv.canvas.transform).Add<Image>();
		var boxR = Kit.UI("BoxR", lv.canvas.transform).Add<Image>();
		// Both letterbox images start disabled and are handed to LetterboxResizer together.
		boxL.enabled = boxR.enabled = false;
		letterbox.boxes = new[] { boxL, boxR };
		return lv;
	}

	/// <summary>A level: the scene's common parts, the camera following the player inside xMin..xMax, yMin..yMax, and the HUD.</summary>
	public static Level LevelScene(string music, float xMin, float yMin, float xMax, float yMax, float playerX, float playerY)
	{
		var lv = Scene(music);
		lv.camFollow = lv.camera.Add<CamFollow>();
		// The local positions given here are overwritten by the world positions set next. The
		// limits stay children of the camera but end at exactly (xMin, yMin) and (xMax, yMax) in
		// world space; Level1's call puts them at (-10, -6) and (130, 10).
		lv.lumitDL = Kit.Obj("LimitDL", lv.camera.transform, xMin, yMin - 1).transform;
		lv.lumitUR = Kit.Obj("LimitUR", lv.camera.transform, xMax, yMax - 1).transform;
		lv.lumitDL.position = new Vector3(xMin, yMin, 0);
		lv.lumitUR.position = new Vector3(xMax, yMax, 0);
		lv.camFollow.lumitDL = lv.lumitDL;
		lv.camFollow.lumitUR = lv.lumitUR;
		lv.camFollow.arrowRight = Kit.Obj("ArrowRight", lv.camera.transform, 7, 0, false);
		lv.camFollow.arrowRight.Sprite("arrowRight");
		lv.camFollow.parallaxBG = new[] { Kit.Obj("Background", lv.camera.transform, 0, 0).Sprite("background") };
		lv.camFollow.parallaxSpeed = new[] { 0.05f };

		// The ambience is started here by hand, and PausableAudio is attached to the same object.
		var ambience = Kit.Obj("Ambience").Audio("ambience", 30);
		ambience.loop = true;
		ambience.Play();
		ambience.gameObject.Add<PausableAudio>();

		lv.player = Player(playerX, playerY);
		// The player becomes a camera follow target only after the camera's CamFollow and limits
		// exist.
		lv.camFollow.follow.Add(lv.player.transform);

		var hearts = Kit.Obj("HeartsParticles").Add<HeartsParticles>();
		hearts.prefab = Prefabs.heart;
		hearts.sprites = Kit.Sprs("heartParticle", 2);
		hearts.spriteBias = 0.3f;
		hearts.velocity = new Vector3(0, 1, 0);

		lv.hud = Kit.UI("HUD", lv.canvas.transform, 0, 0, 1280, 720);
		var hd = lv.hud.Add<HeartsDisplay>();
		hd.platformer = lv.player;
		// There is one heart image per point of Platformer2D.hpMax. Heart i sits at x = -600 +
		// 40i, so the first three are at -600, -560 and -520, all at y 320.
		hd.heart = new Image[Platformer2D.hpMax];
		for (int i = 0; i < hd.heart.Length; i++) hd.heart[i] = Kit.UI("Heart" + i, lv.hud.transform, -600 + 40 * i, 320, 32, 32).Add<Image>();
		// The heart sprites are stored in this order: full, empty, blink.
		hd.sprHeart = new[] { Kit.Spr("heartFull"), Kit.Spr("heartEmpty"), Kit.Spr("heartBlink") };

		var controls = Kit.UI("Controls", lv.hud.transform, 0, 0, 1280, 720);
		var cm = controls.Add<ControlsMobile>();
		string[] names = { "TouchLeft", "TouchRight", "TouchJump", "TouchShoot", "TouchSwitch" };
		// names and xs are read by the same index, so TouchLeft sits at x 20 and TouchSwitch at
		// -260. Both arrays must keep five entries to match the loop and the buttons array.
		float[] xs = { 20, 140, -20, -140, -260 };
		cm.buttons = new RectTransform[5];
		// With a null target, Kit.Button adds no click listener; the buttons only carry a label
		// and an image.
		for (int i = 0; i < 5; i++) cm.buttons[i] = (RectTransform)Kit.Button(controls.transform, names[i], null, null, null, xs[i], 40).transform;
		cm.buttons[0].sizeDelta = new Vector2(100, 100);
		// The shoot and switch buttons start hidden, and the shoot and talk icons are children of
		// the shoot button.
		cm.buttons[3].gameObject.SetActive(false);
		cm.buttons[4].gameObject.SetActive(false);
		cm.subButtons = new[] { Kit.Obj("ShootIcon", cm.buttons[3]), Kit.Obj("TalkIcon", cm.buttons[3]) };
		cm.pressScale = 1.2f;
		var focus = lv.hud.Add<UnpauseFocuser>();
		// UnpauseFocuser is handed the jump button's Button component.
		focus.selectable = cm.buttons[2].GetComponent<Button>();
		var mobile = lv.hud.Add<TogglerMobile>();
		// The mobile hint starts inactive and the keyboard hint active; both sit at y -300 on the
		// HUD.
		mobile.activates = new[] { Kit.Label(lv.hud.transform, "MobileHint", "Touch the buttons", 0, -300, false).gameObject };
		mobile.deactivates = new[] { Kit.Label(lv.hud.transform, "KeyboardHint", "Arrows run and jump, Space shoots", 0, -300).gameObject };
		mobile.toggles = new GameObject[0];
		lv.globals.guiObjects = new[] { lv.hud };
		return lv;
	}

	/// <summary>The player: feet one unit below its pivot.</summary>
	public static Platformer2D Player(float x, float y)
	{
		var go = Kit.Obj("Player", null, x, y);
		go.layer = Kit.PlayerLayer;
		go.Sprite("playerIdle");
		// Her sprites face left: a negative x scale faces her right.
		go.transform.localScale = new Vector3(-1, 1, 1);
		var p = go.Add<Platformer2D>();
		p.flipToFaceLeft = false;
		var shooter = go.Add<Shooter>();
		var anim = go.Add<PlayerAnim>();
		go.Add<SpriteMask>().enabled = false;
		go.Add<CapsuleCollider2D>().size = new Vector2(1, 2);
		go.Add<Rigidbody2D>().isKinematic = true;
		go.Audio();
		go.Audio();
		Kit.Obj("Flash", go.transform).Sprite("playerFlash", false);
		// The player's enemy mask holds only the zombie layer: 1 << 10 = 1024.
		p.enemies = 1 << Kit.ZombieLayer;
		p.auHealth = Kit.Clip("sfxHealth");
		p.auHurt = Kit.Clip("sfxHurt");
		p.auKO = Kit.Clip("sfxKO");
		// Each shooter array holds one value per gun by index. The first gun has 1 pellet,
		// interval 0.3, inaccuracy 0.05 and no flyback. The second has 3 pellets, interval 0.5,
		// flyback 3 and bullet lifetime 0.4.
		shooter.shootInterval = new[] { 0.3f, 0.5f };
		shooter.noMoveInterval = new[] { 0.15f, 0.3f };
		shooter.shotOrigin = new[] { new Vector2(-0.6f, 0.1f), new Vector2(-0.6f, 0.1f) };
		shooter.inaccuracy = new[] { 0.05f, 0.2f };
		shooter.pellets = new[] { 1, 3 };
		shooter.flyback = new[] { 0f, 3f };
		shooter.bulletLifetime = new[] { 1f, 0.4f };
		// This yields the clips sfxShoot0 and sfxShoot1.
		shooter.auShoot = Kit.Clips("sfxShoot", 2);
		shooter.auSwitch = Kit.Clip("sfxSwitch");
		anim.sprIdle = Anims("playerIdle", 4);
		anim.sprWalk = Anims("playerWalk", 6);
		anim.sprJump = Anims("playerJump", 4);
		anim.sprHurt = Anims("playerHurt", 3);
		anim.sprShoot = Anims("playerShoot", 3);
		anim.sprPet = Kit.Sprs("playerPet", 2);
		anim.speedIdle = 4;
		anim.speedWalk = 10;
		anim.speedJumpMin = 4;
		anim.speedJumpMax = 10;
		anim.speedHurt = 4;
		anim.speedShoot = 12;
		anim.speedPet = 4;
		return p;
	}

	/// <summary>One sprite set per gun, 0 to 2.</summary>
	static PlayerAnim.SpriteAnim[] Anims(string name, int frames)
	{
		// Sprite names are built as name + "Gun" + g + "_" + frame. Anims("playerIdle", 4) gives
		// playerIdleGun0_0 through playerIdleGun2_3, twelve sprites in three sets.
		var a = new PlayerAnim.SpriteAnim[3];
		for (int g = 0; g < 3; g++) a[g] = new PlayerAnim.SpriteAnim { sprite = Kit.Sprs(name + "Gun" + g + "_", frames) };
		return a;
	}

	/// <summary>A cat that meows near the player and heals her when petted.</summary>
	public static Cat Cat(GameObject go)
	{
		go.Sprite("catIdle0");
		go.Audio();
		// The cat's box collider is a trigger, so it does not block movement.
		go.Add<BoxCollider2D>().isTrigger = true;
		var cat = go.Add<Cat>();
		cat.sprIdle = Kit.Sprs("catIdle", 2);
		cat.speedIdle = 2;
		cat.sprMeow = Kit.Sprs("catMeow", 3);
		cat.speedMeow = 6;
		cat.sprPurrCustom = Kit.Sprs("catPurr", 2);
		cat.speedPurrCustom = 4;
		cat.auMeow = Kit.Clips("sfxMeow", 2);
		// Here 3 is the clip's length, not a count: auPurr is one clip, while auMeow gets sfxMeow0
		// and sfxMeow1.
		cat.auPurr = Kit.Clip("sfxPurr", 3);
		cat.minMeowPitch = 0.9f;
		cat.remeowIntervals = new[] { 3f, 5f };
		cat.endRemeowIfPetted = true;
		return cat;
	}

	/// <summary>A checkpoint trigger; list them in globals.checkPoints in the order met.</summary>
	public static Transform CheckPoint(string name, float x, float y) => Kit.Trigger(name, x, y, 1, 4).AddComponent<CheckPointTrigger>().transform;
}
