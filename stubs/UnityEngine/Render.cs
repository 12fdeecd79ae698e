// Stand-in for the Unity engine: rendering and audio keep their state only; nothing is drawn or heard.
namespace UnityEngine
{
	/// <summary>A named placeholder.</summary>
	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Material
	{
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	public class SpriteMask : Renderer
	{
		public Sprite sprite;
		public float alphaCutoff = 0.5f;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float aspect => (float)Screen.width / Screen.height;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public int targetDisplay;
		public float scaleFactor = 1;
	}

	/// <summary>A named placeholder with a length in seconds.</summary>
	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	/// <summary>Keeps clip, volume and pitch; plays for the clip's length in unscaled time, paused time not counted.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		bool playing, paused;
		float played, since;

		float Played => played + (playing && !paused ? Time.unscaledTime - since : 0);
		public bool isPlaying => playing && !paused && clip != null && (loop || Played < clip.length);

		public void Play() { playing = true; paused = false; played = 0; since = Time.unscaledTime; }
		public void Stop() { playing = paused = false; played = 0; }
		public void Pause() { if (!playing || paused) return; played = Played; paused = true; }
		public void UnPause() { if (!paused) return; paused = false; since = Time.unscaledTime; }
	}
}
