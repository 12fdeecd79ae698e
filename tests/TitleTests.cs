/*
 * Boots the program and drives the title screen and main menu through frames and Run("click ...").
 * It checks the title animation, opening the menu, level buttons against the saved
 * "unlockedlevels" pref, music volume across scenes and runs, quitting, and key rebinding. Restart
 * starts a new run on the same prefs file, so saved values carry over. Save flushes to that file
 * before a restart.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Boot, the title and its main menu: level select, saved progress, music volume and key rebinding.</summary>
public class TitleTests : GameTest
{
	static AudioSource MusicAu => Music.me.GetComponent<AudioSource>();
	/// <summary>
	/// A locked level shows as a non-interactable button.
	/// </summary>
	static bool Open(string level) => Get<Button>(level).interactable;

	/// <summary>Boots into the title, presses a key for the menu and lets it open.</summary>
	static void ToMenu()
	{
		// The first frame boots the title, Space opens the menu, and 30 frames let it finish
		// opening.
		Frames(1);
		Frames(1, KeyCode.Space);
		Frames(30);
	}

	/// <summary>A new run of the program on the same prefs file.</summary>
	void Restart(bool editor = false) => Host.Start(editor: editor, prefsFile: prefs);

	static void Save(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		// Flushes so the next Restart reads the value from the prefs file.
		PlayerPrefs.Save();
	}

	[Fact]
	public void BootShowsTitleThenAnyKeyOpensMenu()
	{
		Frames(1);
		Assert.Equal(1, Scene);
		Assert.Equal("musicTitle", MusicAu.clip.name);
		Assert.True(MusicAu.isPlaying);

		var flash = Find("Letter0").transform.GetChild(0).GetComponent<SpriteRenderer>();
		var dark = Get<SpriteRenderer>("Letter1");
		var wave = Find("Wave3").transform;
		// At 30 frames the flash is opaque, Letter1 hidden and Letter5 flat. By 54 both are
		// mid-fade, and by 144 the letters are final and the wave rests at -0.4.
		Frames(30);
		Assert.Equal(1, flash.color.a, 3);
		Assert.False(dark.enabled);
		Assert.Equal(0, Find("Letter5").transform.localScale.y);
		Assert.InRange(wave.localPosition.x, -0.39f, -0.01f);
		Frames(24);
		Assert.InRange(flash.color.a, 0.01f, 0.99f);
		Assert.True(dark.enabled);
		Assert.InRange(dark.color.r, 0.01f, 0.99f);
		Frames(90);
		Assert.False(flash.enabled);
		Assert.Equal(Color.white, dark.color);
		Assert.Equal(1, Find("Letter5").transform.localScale.y);
		Assert.Equal(-0.4f, wave.localPosition.x, 3);

		var text = Get<Text>("PressKey");
		Assert.False(text.gameObject.activeSelf);
		var blinks = new HashSet<bool>();
		var waves = new HashSet<float>();
		// For 60 frames PressKey blinks (both enabled values seen) and the wave keeps bobbing.
		for (int i = 0; i < 60; i++)
		{
			Frames(1);
			waves.Add(wave.localPosition.y);
			if (text.gameObject.activeSelf) blinks.Add(text.enabled);
		}
		Assert.Equal(2, blinks.Count);
		Assert.True(waves.Count > 10);

		var prompt = Find("TitlePrompt").transform;
		var menu = Find("MainMenu");
		Assert.False(menu.activeSelf);
		// A key closes the prompt text and opens the menu; 40 frames later the prompt sits at
		// PromptTarget at 0.6 scale.
		Frames(1, KeyCode.Return);
		Assert.False(text.gameObject.activeSelf);
		Assert.True(menu.activeSelf);
		Assert.True(prompt.GetComponent<AudioSource>().isPlaying);
		Frames(40);
		Assert.Equal(Find("PromptTarget").transform.localPosition, prompt.localPosition);
		Assert.Equal(0.6f, prompt.localScale.x, 3);
		Assert.True(menu.GetComponents<AudioSource>()[0].isPlaying);
		Assert.Equal(280, ((RectTransform)Find("MenuAccordion").transform).sizeDelta.y, 3);
		Assert.False(Globals.paused);
	}

	[Fact]
	public void LevelButtonsFollowUnlocksAndLoadTheLevel()
	{
		// A saved 3 opens Level1 and Level2 but not Level3, and clicking a locked button is
		// refused. In the editor run, R locks back to Level1 and T opens Levels 2 and 3.
		Save("unlockedlevels", 3);
		Restart(editor: true);
		ToMenu();
		Run("click Levels");
		Assert.True(Open("Level1") && Open("Level2"));
		Assert.False(Open("Level3"));
		Assert.Contains("no clickable button", Run("click Level3"));

		Frames(1, KeyCode.R);
		Assert.True(Open("Level1"));
		Assert.False(Open("Level2") || Open("Level3"));
		Frames(1, KeyCode.T);
		Assert.True(Open("Level2") && Open("Level3"));

		Globals.lastCheckPoint = 2;
		Platformer2D.lastHp = 1;
		Shooter.unlockedGuns = 2;
		// Starting a level from the menu resets the carried values: checkpoint -1 and hp 5.
		Run("click Level2");
		Assert.Equal(-1, Transitions.inProgress);
		Until(() => Scene != 1, 120);
		Assert.Equal(3, Scene);
		Assert.Equal(-1, Globals.lastCheckPoint);
		Assert.Equal(5, Platformer2D.lastHp);
		// The carried guns are dropped: level 2 starts with its own gun 1.
		Assert.Equal(1, Shooter.unlockedGuns);
	}

	[Fact]
	public void EnteredLevelIsSavedForTheNextRun()
	{
		ToMenu();
		Run("click Levels");
		Assert.False(Open("Level2"));
		// Entering scene 3 saves it, so the next run opens Level2 but still not Level3.
		Load(3, 2);

		Restart();
		ToMenu();
		Run("click Levels");
		Assert.True(Open("Level2"));
		Assert.False(Open("Level3"));
	}

	[Fact]
	public void SavedLevelOnlyRisesInsideTheValidRange()
	{
		// Saves a value, enters a scene in a new run and reads the stored value back in a third
		// run.
		int SavedAfter(int saved, int scene)
		{
			Save("unlockedlevels", saved);
			Restart();
			Load(scene, 2);
			Restart();
			return PlayerPrefs.GetInt("unlockedlevels");
		}
		// 4 stays 4 and an out-of-range 9 becomes 3; entering scene 2 leaves 0 at 0.
		Assert.Equal(4, SavedAfter(4, 3));
		Assert.Equal(3, SavedAfter(9, 3));
		Assert.Equal(0, SavedAfter(0, 2));

		// A saved 9 opens only Level1.
		Save("unlockedlevels", 9);
		Restart();
		ToMenu();
		Run("click Levels");
		Assert.True(Open("Level1"));
		Assert.False(Open("Level2"));
	}

	[Fact]
	public void OneMusicPlayerFadesAcrossScenesAndVolumeIsRestored()
	{
		ToMenu();
		var player = Music.me;
		Run("click Music-");
		// Each Music- step is 10%, so two of them give 80%.
		Run("click Music-");
		Assert.Equal("80%", Get<Text>("MusicVol").text);
		Assert.Equal(0.8f, MusicAu.volume, 3);

		Run("click Play");
		Frames(100);
		Assert.Equal(2, Scene);
		// The same Music object carries into scene 2, the only one there, fading before level 1's
		// clip plays at 0.8.
		Assert.Same(player, Music.me);
		Assert.Single(Engine.Objects, g => g.GetComponent<Music>());
		Assert.True(Music.fading);
		Assert.InRange(MusicAu.volume, 0.01f, 0.79f);
		Frames(60);
		Assert.Equal("musicLevel1", MusicAu.clip.name);
		Assert.True(MusicAu.isPlaying);
		Assert.Equal(0.8f, MusicAu.volume, 3);

		PlayerPrefs.Save(); // what the engine does when the program ends
		// The next run starts at the saved 0.8.
		Restart();
		Frames(1);
		Assert.Equal(0.8f, MusicAu.volume, 3);
		ToMenu();
		Assert.Equal("80%", Get<Text>("MusicVol").text);
	}

	[Fact]
	public void VolumeStaysInRangeAndQuitOnTitleEndsTheProgram()
	{
		ToMenu();
		// Music+ stops at 100% and twelve Music- presses stop at 0%.
		Run("click Music+");
		Assert.Equal("100%", Get<Text>("MusicVol").text);
		for (int i = 0; i < 12; i++) Run("click Music-");
		Assert.Equal("0%", Get<Text>("MusicVol").text);
		Assert.Equal(0, MusicAu.volume);

		// Quit on the title screen requests the program's end and does not change the scene.
		Run("click Quit");
		Frames(120);
		Assert.True(Application.quitRequested);
		Assert.Equal(1, Scene);
	}

	[Fact]
	public void RebindStoresTheNextKeyAndEscapeCancels()
	{
		// Key names become KeyCodes; mouse buttons and unknown names give None.
		Assert.Equal(KeyCode.K, KeyConfig.validKey("K"));
		Assert.Equal(KeyCode.None, KeyConfig.validKey("Mouse0"));
		Assert.Equal(KeyCode.None, KeyConfig.validKey("Bogus"));

		ToMenu();
		Run("click Rebind");
		// While waiting for a key a Mouse0 press leaves slot 0 at None, K is stored, and a later J
		// is not taken.
		Frames(1, KeyCode.Mouse0);
		Assert.Equal(KeyCode.None, KeyConfig.hotkeys[0]);
		Frames(1, KeyCode.K);
		Assert.Equal(KeyCode.K, KeyConfig.hotkeys[0]);
		Frames(1, KeyCode.J);
		Assert.Equal(KeyCode.K, KeyConfig.hotkeys[0]);

		Run("click Rebind");
		// Escape cancels the second rebind, so the J that follows leaves K in place.
		Frames(1, KeyCode.Escape);
		Frames(1, KeyCode.J);
		Assert.Equal(KeyCode.K, KeyConfig.hotkeys[0]);
	}
}
