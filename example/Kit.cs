using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Short helpers for the pieces the scene builders repeat. Sprites and clips are named placeholders.</summary>
public static class Kit
{
	public const int Terrain = 8, PlayerLayer = 9, ZombieLayer = 10, BossLayer = 12, DeadZombie = 13, PropLayer = 14;

	public static Sprite Spr(string name) => new Sprite(name);
	public static Sprite[] Sprs(string name, int count)
	{
		var a = new Sprite[count];
		for (int i = 0; i < count; i++) a[i] = new Sprite(name + i);
		return a;
	}
	static readonly System.Collections.Generic.Dictionary<string, AudioClip> clips = new System.Collections.Generic.Dictionary<string, AudioClip>();
	/// <summary>One clip per name, so scenes that name the same music share it.</summary>
	public static AudioClip Clip(string name, float length = 1)
	{
		if (!clips.TryGetValue(name, out var c)) clips[name] = c = new AudioClip(name, length);
		return c;
	}
	public static AudioClip[] Clips(string name, int count)
	{
		var a = new AudioClip[count];
		for (int i = 0; i < count; i++) a[i] = Clip(name + i);
		return a;
	}

	/// <summary>A curve through (time, value) pairs.</summary>
	public static AnimationCurve Curve(params float[] tv)
	{
		var k = new Keyframe[tv.Length / 2];
		for (int i = 0; i < k.Length; i++) k[i] = new Keyframe(tv[2 * i], tv[2 * i + 1]);
		return new AnimationCurve(k);
	}

	/// <summary>A new object at a local position under parent (or at a world position without one).</summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		if (!active) go.SetActive(false);
		return go;
	}

	/// <summary>A UI object with a RectTransform of the given size.</summary>
	public static GameObject UI(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 30, bool active = true)
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
		if (!active) go.SetActive(false);
		return go;
	}

	public static T Add<T>(this GameObject go) where T : Component => go.AddComponent<T>();

	public static SpriteRenderer Sprite(this GameObject go, string sprite, bool enabled = true)
	{
		var r = go.AddComponent<SpriteRenderer>();
		r.sprite = Spr(sprite);
		r.enabled = enabled;
		return r;
	}

	/// <summary>A prop animation cycling frames of the sprite at speed frames a second.</summary>
	public static PropAnim Animate(this GameObject go, string sprite, int frames, float speed, bool enabled = true)
	{
		var a = go.AddComponent<PropAnim>();
		a.isAnimated = true;
		a.sprAnim = Sprs(sprite, frames);
		a.speedAnim = speed;
		a.enabled = enabled;
		return a;
	}

	public static AudioSource Audio(this GameObject go, string clip = null, float length = 1)
	{
		var a = go.AddComponent<AudioSource>();
		if (clip != null) a.clip = Clip(clip, length);
		return a;
	}

	/// <summary>A solid box, on the terrain layer unless told otherwise, spanning x0..x1 and y0..y1.</summary>
	public static GameObject Box(string name, float x0, float y0, float x1, float y1, int layer = Terrain, Transform parent = null)
	{
		var go = Obj(name, parent, (x0 + x1) / 2, (y0 + y1) / 2);
		go.layer = layer;
		go.AddComponent<BoxCollider2D>().size = new Vector2(x1 - x0, y1 - y0);
		return go;
	}

	/// <summary>A trigger box centred at x, y.</summary>
	public static GameObject Trigger(string name, float x, float y, float w, float h, Transform parent = null, bool active = true)
	{
		var go = Obj(name, parent, x, y, active);
		var c = go.AddComponent<BoxCollider2D>();
		c.size = new Vector2(w, h);
		c.isTrigger = true;
		return go;
	}

	public static Text Label(Transform parent, string name, string text, float x = 0, float y = 0, bool active = true)
	{
		var t = UI(name, parent, x, y, 200, 30, active).AddComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>A button whose click calls target.method(arg).</summary>
	public static Button Button(Transform parent, string name, UnityEngine.Object target, string method, object arg = null, float x = 0, float y = 0)
	{
		var go = UI(name, parent, x, y, 160, 30);
		go.AddComponent<Image>();
		var b = go.AddComponent<Button>();
		if (target != null) b.onClick.AddListener(target, method, arg);
		Label(go.transform, "Label", name);
		return b;
	}

	public static T[] Arr<T>(params T[] items) => items;

	/// <summary>A talk on go, off until started; speakers left null are the player.</summary>
	public static ScenarioSimple Talk(GameObject go, string[] lines, params Transform[] speakers)
	{
		var s = go.AddComponent<ScenarioSimple>();
		s.line = lines;
		s.speaker = speakers;
		s.sprite = new Sprite[0];
		s.anims = new ScenarioSimple.AnimSwitch[0];
		s.direction = new float[0];
		s.music = new AudioClip[0];
		s.RunOnCompletion = new MonoBehaviour[0];
		s.enabled = false;
		return s;
	}
}
