// Stand-in for the rest of the game engine the code touches, plain data that keeps what is set:
// Input (set by the host), Screen, PlayerPrefs (a JSON file in Engine.DataPath), JsonUtility
// (public fields, through System.Text.Json), textures (PNG size read and a real PNG written; a
// capture is blank), materials, renderers, lights, particles, audio and TextMesh.
//
// Host side of Input: Input.SetKey(KeyCode, bool pressed) and Input.SetMouse(Vector3 position, bool
// pressed) (button 0): a press or release is seen by GetKeyDown/GetKeyUp (GetMouseButtonDown/Up)
// during the next frame only. Input.SetTouches(params Touch[]) sets the touches for the next frame;
// after it, Began and Moved touches turn Stationary and Ended or Canceled ones are gone.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine {
	public enum KeyCode { Escape = 27, C = 99, F = 102, G = 103, V = 118, Z = 122 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input {
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static bool mouse, mouseDown, mouseUp;
		static List<Touch> touchList = new List<Touch>();
		public static Vector3 mousePosition { get; private set; }

		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool GetMouseButton(int button) { return button == 0 && mouse; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		public static void SetKey(KeyCode k, bool pressed) {
			if (pressed && held.Add(k)) down.Add(k);
			if (!pressed && held.Remove(k)) up.Add(k);
		}
		public static void SetMouse(Vector3 position, bool pressed) {
			mousePosition = position;
			if (pressed && !mouse) mouseDown = true;
			if (!pressed && mouse) mouseUp = true;
			mouse = pressed;
		}
		public static void SetTouches(params Touch[] list) { touchList = new List<Touch>(list); }

		internal static void EndFrame() {
			down.Clear(); up.Clear();
			mouseDown = mouseUp = false;
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++) {
				Touch t = touchList[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touchList[i] = t;
			}
		}
		internal static void Reset() {
			held.Clear(); EndFrame();
			touchList.Clear();
			mouse = false;
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen {
		public static int width = 1920, height = 1080;
	}

	// Kept in Engine.DataPath/playerprefs.json, written on every change.
	public static class PlayerPrefs {
		static Dictionary<string, string> store;
		static string File_ { get { return Path.Combine(Engine.DataPath, "playerprefs.json"); } }

		static Dictionary<string, string> Data {
			get {
				if (store == null) store = File.Exists(File_) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(File_)) : new Dictionary<string, string>();
				return store;
			}
		}
		internal static void Unload() { store = null; }
		static void Save() {
			Directory.CreateDirectory(Engine.DataPath);
			File.WriteAllText(File_, JsonSerializer.Serialize(Data));
		}

		public static string GetString(string key, string def = "") { string v; return Data.TryGetValue(key, out v) ? v : def; }
		public static void SetString(string key, string value) { Data[key] = value; Save(); }
		public static void DeleteAll() { store = new Dictionary<string, string>(); Save(); }
	}

	// Public fields only (no properties, no engine objects), as the engine's serializer.
	public static class JsonUtility {
		static readonly JsonSerializerOptions opts = Options();
		static JsonSerializerOptions Options() {
			var r = new DefaultJsonTypeInfoResolver();
			r.Modifiers.Add(ti => {
				for (int i = ti.Properties.Count - 1; i >= 0; i--) {
					JsonPropertyInfo p = ti.Properties[i];
					if (!(p.AttributeProvider is FieldInfo) || typeof(Object).IsAssignableFrom(p.PropertyType)) ti.Properties.RemoveAt(i);
				}
			});
			return new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = r };
		}
		public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), opts); }
		public static T FromJson<T>(string json) { return string.IsNullOrEmpty(json) ? default(T) : JsonSerializer.Deserialize<T>(json, opts); }
	}

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	// Pixels are not kept: a loaded PNG is handed back as it was, anything else encodes blank.
	public class Texture2D : Texture {
		byte[] png;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		internal Texture2D() : this(2, 2) { }
		public bool LoadImage(byte[] data) {
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			png = data;
			return true;
		}
		// A capture reads nothing: no renderer is rebuilt, the texture stays blank.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public byte[] EncodeToPNG() {
			if (png != null) return png;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true)) {
				var row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			var o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			Put(ihdr, 0, (uint)width); Put(ihdr, 4, (uint)height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr);
			Chunk(o, "IDAT", raw.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}
		static void Put(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream o, string type, byte[] data) {
			var b = new byte[12 + data.Length];
			Put(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Put(b, 8 + data.Length, ~crc);
			o.Write(b, 0, b.Length);
		}
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1, 1);
	}

	// sharedMaterial(s) are the assets; material makes this renderer's own copy first, as the engine.
	public class Renderer : Component {
		public bool enabled = true;
		Material[] mats;
		bool own;
		public Material[] sharedMaterials {
			get { if (mats == null) mats = new[] { new Material { name = "Default-Material" } }; return (Material[])mats.Clone(); }
			set { mats = value == null ? new Material[0] : (Material[])value.Clone(); own = false; }
		}
		public Material sharedMaterial {
			get { Material[] m = sharedMaterials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
		public Material material {
			get {
				Material m = sharedMaterial;
				if (!own && m != null) { m = Object.Instantiate(m); mats[0] = m; own = true; }
				return m;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	// Draws nothing.
	public class LineRenderer : Renderer {
		public void SetPosition(int index, Vector3 position) { }
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public enum LightShadows { None, Soft }

	public class Light : Behaviour {
		public LightShadows shadows;
	}

	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioClip : Object { }

	// Silent: playing only sets isPlaying.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
	}
}
