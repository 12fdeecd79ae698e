using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The prefabs: assets in no scene, of which only the clones live.</summary>
public static class Prefabs
{
	public static GameObject bullet, speechBubble, npcPrompt, pauseMenu, zombie, splash, explosion, heart;

	/// <summary>Makes an asset: fill builds it, and it gets no messages.</summary>
	public static GameObject Asset(string name, Action<GameObject> fill, bool rect = false)
	{
		GameObject go = null;
		// go is only set inside the action, so Engine.Build has to run it before returning.
		Engine.Build(() =>
		{
			// UI assets such as the pause menu need a RectTransform from the start.
			go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			// The asset is marked before fill, so every component fill adds belongs to an asset
			// from the outset.
			Engine.MarkAsset(go);
			fill(go);
		});
		return go;
	}

	public static void Build()
	{
		bullet = Asset("Bullet", go => { go.Sprite("bullet"); go.Add<Bullet>(); });

		speechBubble = Asset("SpeechBubble", go =>
		{
			go.transform.localPosition = new Vector3(0, 1.8f, 0);
			go.Sprite("bubble");
			var sb = go.Add<SpeechBubble>();
			sb.text = Kit.Label(go.transform, "Text", "");
		});

		npcPrompt = Asset("NPCPrompt", go =>
		{
			go.transform.localPosition = new Vector3(0, 1.5f, 0);
			var canvas = Kit.UI("Canvas", go.transform);
			Kit.Label(canvas.transform, "Text", "Talk");
		});

		pauseMenu = Asset("PauseMenu", go =>
		{
			var pm = go.Add<PauseMenu>();
			go.Audio("sfxMenuOpen");
			go.Audio("sfxMenuClose");
			var acc = Kit.UI("Accordion", go.transform, 0, 0, 300, 240);
			var levels = Kit.UI("LevelsPanel", go.transform, 0, 0, 300, 200, false);
			var resume = Kit.Button(acc.transform, "Resume", pm, "Unpause");
			var restart = Kit.Button(acc.transform, "Restart", pm, "Restart");
			var quit = Kit.Button(acc.transform, "Quit", pm, "Quit");
			var down = Kit.Button(acc.transform, "Music-", pm, "MusicDown");
			var up = Kit.Button(acc.transform, "Music+", pm, "MusicUp");
			// This button just activates LevelsPanel; Back calls CallExitSub.
			var open = Kit.Button(acc.transform, "Levels", levels, "SetActive", true);
			// Buttons Level1 to Level3 call GotoLevel with 1 to 3.
			for (int i = 1; i <= 3; i++) Kit.Button(levels.transform, "Level" + i, pm, "GotoLevel", i);
			Kit.Button(levels.transform, "Back", pm, "CallExitSub");
			pm.musicVolText = Kit.Label(acc.transform, "MusicVol", "100%");
			pm.accordion = (RectTransform)acc.transform;
			pm.submenus = new[] { levels };
			pm.initFocus = resume;
			// These hide while a submenu is open. Focus opens on Resume.
			pm.hideIfSubmenuOpen = new[] { resume, restart, quit, down, up, open };
			pm.accordionSpeedExpand = 4;
			pm.accordionSpeedCollapse = 4;
		}, true);

		zombie = Asset("Zombie", go =>
		{
			// The zombie layer collides with neither the player, other zombies nor props; see
			// Host.Start.
			go.layer = Kit.ZombieLayer;
			go.Sprite("zombieIdle0");
			var ai = go.Add<ZombieAI>();
			var anim = go.Add<ZombieAnim>();
			go.Add<BodyDynamic2D>();
			go.Add<Rigidbody2D>();
			go.Add<CapsuleCollider2D>().size = new Vector2(1, 2);
			go.Add<SpriteMask>().enabled = false;
			go.Audio();
			go.Audio("sfxZombieSurprise");
			go.Audio("sfxZombieHit");
			go.Audio("sfxZombieDig");
			Kit.Obj("Emote", go.transform, 0, 1.5f).Sprite("emote", false);
			Kit.Obj("Flash", go.transform).Sprite("flash", false);
			anim.sprIdle = Kit.Sprs("zombieIdle", 4);
			anim.sprIdle2 = Kit.Sprs("zombieIdleTwo", 3);
			anim.sprWalk = Kit.Sprs("zombieWalk", 6);
			anim.sprHurt = Kit.Sprs("zombieHurt", 12);
			anim.sprRise = Kit.Sprs("zombieRise", 7);
			anim.sprSurprise = Kit.Sprs("zombieSurprise", 4);
			ai.auMoan = Kit.Clips("sfxZombieMoan", 3);
			ai.auDie = Kit.Clips("sfxZombieDie", 2);
			ai.auDig = Kit.Clip("sfxZombieDig");
		});

		splash = Asset("Splash", go => Anim(go, "splash"));
		explosion = Asset("Explosion", go => Anim(go, "explosion"));
		heart = Asset("Heart", go => go.Sprite("heartParticle"));
	}

	static void Anim(GameObject go, string sprite)
	{
		go.Sprite(sprite);
		var a = go.Add<AnimSingle>();
		a.sprAnim = Kit.Sprs(sprite, 5);
		a.speedAnim = 12;
		a.lifetime = 1;
	}
}
