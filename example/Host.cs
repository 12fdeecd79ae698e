/*
 * Runs the game from text commands. Start must come first: it resets the engine and statics, seeds
 * the random generator, sets the platform flags, loads prefs and sets layer collisions. It then
 * registers the scenes, builds the prefabs and loads scene 0. Run parses one command, acts through
 * Engine and Input, and appends the Status line. Frames steps fixed 1/60 s frames with keys held.
 * Find, Show and Value turn live objects into text, reflecting over each component's public fields
 * and properties.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The start of the game: registers the scenes, builds the prefabs, loads scene 0 and runs typed commands.</summary>
public static class Host
{
	public const float FrameTime = 1f / 60f;

	/// <summary>A fresh start with prefs kept in the given file.</summary>
	public static void Start(bool mobile = false, bool editor = false, string prefsFile = "game.prefs", int seed = 1)
	{
		Engine.Reset();
		Engine.ResetStatics(typeof(Globals).Assembly);
		// Seeding Unity's generator with a fixed value (1 by default) repeats the same random
		// draws whenever the same commands follow.
		UnityEngine.Random.InitState(seed);
		Application.isMobilePlatform = mobile;
		Application.isEditor = editor;
		PlayerPrefs.Load(prefsFile);
		// The player layer stops colliding with zombies, dead zombies, the boss and props. The
		// nested loop below covers six pairs, including each zombie layer with itself.
		foreach (int other in new[] { Kit.ZombieLayer, Kit.DeadZombie, Kit.BossLayer, Kit.PropLayer })
			Physics2D.IgnoreLayerCollision(Kit.PlayerLayer, other);
		foreach (int a in new[] { Kit.ZombieLayer, Kit.DeadZombie })
			foreach (int b in new[] { Kit.ZombieLayer, Kit.DeadZombie, Kit.PropLayer })
				Physics2D.IgnoreLayerCollision(a, b);
		// Scenes and prefabs must exist before scene 0 loads, since the scene builders read
		// Prefabs.
		Scenes.Register();
		Prefabs.Build();
		Engine.LoadScene(0);
	}

	/// <summary>Runs frames holding the given keys.</summary>
	public static void Frames(int n, params KeyCode[] keys)
	{
		// The loop stops early once a quit is requested. The keys are cleared afterwards so the
		// next command does not keep holding them.
		for (int i = 0; i < n && !Application.quitRequested; i++)
		{
			Input.SetKeys(keys);
			Engine.Frame(FrameTime);
		}
		Input.SetKeys(new KeyCode[0]);
	}

	/// <summary>Runs one command line; returns what it prints, ending with the status line.</summary>
	public static string Run(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A blank line runs nothing and only reports the status.
		if (w.Length == 0) return Status();
		var sb = new StringBuilder();
		switch (w[0])
		{
			case "click":
				var b = Find(w[1])?.GetComponent<Button>();
				// The button must be active in the hierarchy and interactable; otherwise a message
				// is printed and nothing is invoked.
				if (b && b.gameObject.activeInHierarchy && b.interactable) b.onClick.Invoke();
				else sb.AppendLine("no clickable button " + w[1]);
				break;
			case "touch":
				// Each number becomes one touch at that x and y 50, held for exactly one frame.
				// "touch 20 140" presses (20, 50) and (140, 50).
				Input.SetTouches(w.Skip(1).Select(x => new Vector2(float.Parse(x, CultureInfo.InvariantCulture), 50)).ToArray());
				Engine.Frame(FrameTime);
				Input.SetTouches();
				break;
			case "focus":
				// A bare "focus", or any second word other than "off", sends true.
				Engine.SendFocus(w.Length < 2 || w[1] != "off");
				break;
			case "screen":
				Screen.width = int.Parse(w[1]);
				Screen.height = int.Parse(w[2]);
				Engine.Frame(FrameTime);
				break;
			case "show":
				sb.Append(Show(string.Join(" ", w.Skip(1))));
				break;
			default:
				// A count followed by key names, such as "30 RightArrow Space", runs 30 frames
				// holding both keys. Enum.IsDefined matches names case-sensitively, so "space" is
				// reported as unknown and dropped, but the frames still run.
				if (!int.TryParse(w[0], out int n)) { sb.AppendLine("unknown command"); break; }
				var known = w.Skip(1).ToLookup(k => Enum.IsDefined(typeof(KeyCode), k));
				foreach (var k in known[false]) sb.AppendLine("unknown key " + k);
				Frames(n, known[true].Select(Enum.Parse<KeyCode>).ToArray());
				break;
		}
		sb.Append(Status());
		return sb.ToString();
	}

	/// <summary>The first live object of that name.</summary>
	public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? Engine.Objects.FirstOrDefault(g => g.name == name);

	public static string Status()
	{
		var sb = new StringBuilder();
		sb.Append("frame " + Engine.FrameCount + " scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
		if (Platformer2D.list.Count > 0)
		{
			var p = Platformer2D.list[0];
			var pos = p.transform.position;
			// F formats with the invariant culture, so x 3.14159 prints as "3.14" with a dot
			// whatever the machine's locale.
			sb.Append(F(" player x={0:0.00} y={1:0.00} hp={2} gun={3} grounded={4}", pos.x, pos.y, p.hp, p.GetComponent<Shooter>().gun, p.grounded));
		}
		sb.Append(" paused=" + Globals.paused);
		// The bubble text is shown only while the bubble is active.
		if (SpeechBubble.me && SpeechBubble.me.gameObject.activeInHierarchy) sb.Append(" bubble=\"" + SpeechBubble.me.text.text + "\"");
		var music = Music.me ? Music.me.GetComponent<AudioSource>() : null;
		sb.Append(" music=" + (music && music.clip ? music.clip.name : "none"));
		return sb.ToString();
	}

	static string F(string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

	public static string Show(string name)
	{
		var go = Find(name);
		if (!go) return "no object " + name + "\n";
		var sb = new StringBuilder();
		sb.AppendLine(F("{0} active={1} position={2} scale={3}", go.name, go.activeInHierarchy, go.transform.position, go.transform.localScale));
		foreach (var c in go.GetComponents<Component>())
		{
			// The Transform is skipped because its position and scale were already printed on the
			// first line.
			if (c.GetType() == typeof(Transform)) continue;
			sb.Append("  " + c.GetType().Name + ":" + (c is Behaviour bh ? " enabled=" + bh.enabled : ""));
			// Walks up from the component's own type and stops at Unity's base classes.
			// DeclaredOnly makes each level print only its own members, so nothing inherited is
			// listed twice.
			for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(UnityEngine.EventSystems.UIBehaviour); t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
				// Constants are skipped; static fields are read with a null instance.
				foreach (var f in t.GetFields(flags)) if (!f.IsLiteral) sb.Append(" " + f.Name + "=" + Value(f.GetValue(f.IsStatic ? null : c)));
				foreach (var p in t.GetProperties(flags))
					if (p.CanRead && p.GetIndexParameters().Length == 0) sb.Append(" " + p.Name + "=" + Value(p.GetValue(p.GetMethod.IsStatic ? null : c)));
			}
			sb.AppendLine();
		}
		return sb.ToString();
	}

	static string Value(object v)
	{
		// Unity objects are tested first through their bool conversion, so a destroyed object
		// prints "null" rather than its name.
		if (v is UnityEngine.Object o) return o ? o.name : "null";
		if (v == null) return "null";
		if (v is Material m) return m.mainTextureOffset.ToString();
		if (v is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
		// Strings are handled before IEnumerable so they print quoted instead of as a list of
		// characters.
		if (v is string s) return "\"" + s + "\"";
		if (v is IEnumerable e && !(v is Transform))
		{
			var items = e.Cast<object>().ToList();
			// Only the first four items are shown, then the count: a six-item array prints as
			// "[a,b,c,d,...(6)]".
			return "[" + string.Join(",", items.Take(4).Select(Value)) + (items.Count > 4 ? ",...(" + items.Count + ")" : "") + "]";
		}
		return Convert.ToString(v, CultureInfo.InvariantCulture);
	}
}
