// Stand-in for the Unity engine: assets and built-in components (sprites, textures, text, audio, particles, camera, collider)
using System.IO;
using System.Text;

namespace UnityEngine;

public class ScriptableObject : Object
{
	public static T CreateInstance<T>() where T : ScriptableObject
	{
		T o = (T)System.Activator.CreateInstance(typeof(T), true);
		Messages.Call(o, "Awake");
		Messages.Call(o, "OnEnable");
		return o;
	}
}

public class Texture : Object
{
	public int width { get; protected set; }
	public int height { get; protected set; }
}

public class Texture2D : Texture
{
	public Texture2D(int width, int height) { this.width = width; this.height = height; }
}

public class Sprite : Object
{
	public Rect rect { get; private set; }
	public Bounds bounds { get; private set; }
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite
	{
		rect = rect,
		bounds = new Bounds(new Vector3((0.5f - pivot.x) * rect.width, (0.5f - pivot.y) * rect.height) / pixelsPerUnit, new Vector3(rect.width, rect.height) / pixelsPerUnit),
	};
}

public class TextAsset : Object
{
	readonly byte[] data;
	public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
	TextAsset(byte[] data) { this.data = data; }
	public static TextAsset FromFile(string path) => new TextAsset(File.ReadAllBytes(path)) { name = Path.GetFileNameWithoutExtension(path) };
	public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8).ReadToEnd();
	public byte[] bytes => data;
}

public class AudioClip : Object
{
	public float length { get; set; }
}

public class AudioSource : Behaviour
{
	bool playing;
	double started;
	public AudioClip clip;
	public bool mute, loop;
	public float volume = 1f;
	/// <summary>
	/// With no clip this stays true until Stop; Unity reports false, as nothing plays.
	/// </summary>
	public bool isPlaying => playing && (loop || clip == null || EngineRuntime.unscaledTime < started + clip.length);
	public void Play() { playing = true; started = EngineRuntime.unscaledTime; }
	public void Stop() => playing = false;
}

public class ParticleSystem : Component
{
	bool playing;
	public struct MainModule { public float duration { get; set; } }
	public MainModule main { get; } = new MainModule { duration = 5f };
	/// <summary>
	/// True until Stop; a Unity system that does not loop stops by itself once its duration ends
	/// and its particles die.
	/// </summary>
	public bool isPlaying => playing;
	public void Play() => playing = true;
	public void Stop() => playing = false;
}

public class Renderer : Component
{
	public bool enabled = true;
}

public class SpriteRenderer : Renderer
{
	public Sprite sprite;
	public Color color = Color.white;
}

public class Camera : Behaviour
{
	public float orthographicSize = 5f;
	public float aspect = 16f / 9f;
	public static Camera main => System.Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.CompareTag("MainCamera"));
	public Vector3 ViewportToWorldPoint(Vector3 p)
	{
		Vector3 c = transform.position;
		return new Vector3(c.x + (p.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2f * orthographicSize, p.z);
	}
}

public class BoxCollider : Component
{
	public bool enabled = true;
	public Vector3 center;
	public Vector3 size = Vector3.one;
	/// <summary>
	/// Ignores the object's scale and rotation, which Unity's world-space bounds include.
	/// </summary>
	public Bounds bounds => new Bounds(transform.position + center, size);
}
