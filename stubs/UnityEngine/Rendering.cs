// Stand-in for the Unity engine (host): renderers, camera, canvas, materials, textures, sprites, fonts (keep values, draw nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public Material material { get => _material ??= sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); set => _material = value; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		/// <summary>
		/// Always a zero-size box at the transform's position, where Unity bounds the rendered
		/// content in world space.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
	}

	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) => Array.Resize(ref positions, count);
		public void SetPosition(int index, Vector3 position) { if (index >= positions.Length) Array.Resize(ref positions, index + 1); positions[index] = position; }
	}

	// the callers use a sprite-mask add-on's members (size, maskedObjects, updateMaskingComponents)
	public class SpriteMask : Renderer
	{
		public Vector2 size { get; set; } = Vector2.one;
		public List<Transform> maskedObjects = new List<Transform>();
		public void updateMaskingComponents() { }
	}

	public class Canvas : Behaviour
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Unity gives null when no enabled camera is tagged MainCamera, but this falls back to the
		/// first enabled, active camera found.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var c in FindObjectsOfType<Camera>())
				{
					if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					first ??= c;
				}
				return first;
			}
		}
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture { get; set; }
		// orthographic mapping: the camera's position is the centre of the screen, orthographicSize is half its height
		float UnitsPerPixel => orthographicSize * 2f / (Screen.height * rect.height);
		/// <summary>
		/// The camera's rotation is never applied, and ScreenPointToRay always points along +z,
		/// where Unity follows the camera's orientation.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position; float u = UnitsPerPixel;
			return new Vector3((p.x - c.x) / u + Screen.width * (rect.x + rect.width / 2f), (p.y - c.y) / u + Screen.height * (rect.y + rect.height / 2f), p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			var c = transform.position; float u = UnitsPerPixel;
			return new Vector3(c.x + (s.x - Screen.width * (rect.x + rect.width / 2f)) * u, c.y + (s.y - Screen.height * (rect.y + rect.height / 2f)) * u, c.z + s.z);
		}
		public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), Vector3.forward);
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always a new shader, even for a name that matches none, where Unity returns null.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; mainTexture = source.mainTexture; renderQueue = source.renderQueue; name = source.name;
			foreach (var kv in source.props) props[kv.Key] = kv.Value;
		}
		public void SetColor(string n, Color c) => props[n] = c;
		public void SetFloat(string n, float f) => props[n] = f;
		public void SetTextureOffset(string n, Vector2 offset) => props[n + "_ST_offset"] = offset;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	// A blank in-memory image: pixels are kept so Get/SetPixels work; nothing is uploaded or drawn.
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }
		void Resize(int w, int h) { width = w; height = h; pixels = new Color[Math.Max(0, w * h)]; }
		public void SetPixel(int x, int y, Color c) => pixels[y * width + x] = c;
		public Color[] GetPixels() => (Color[])pixels.Clone();
		// A blank placeholder stands for art of unknown size: what lies beyond it reads as clear.
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0) throw new ArgumentException("Texture rectangle is out of bounds");
			var r = new Color[w * h];
			for (int j = 0; j < h && y + j < height; j++) Array.Copy(pixels, (y + j) * width + x, r, j * w, Math.Max(0, Math.Min(w, width - x)));
			return r;
		}
		public void SetPixels(Color[] c) => Array.Copy(c, pixels, Math.Min(c.Length, pixels.Length));
		public void SetPixels(int x, int y, int w, int h, Color[] c)
		{
			for (int j = 0; j < h; j++) Array.Copy(c, j * w, pixels, (y + j) * width + x, w);
		}
		public void SetPixels32(Color32[] c) { for (int i = 0; i < c.Length && i < pixels.Length; i++) pixels[i] = c[i]; }
		public void Apply() { }
		// No image decoder here: a PNG's size is read from its header and the pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			// JPG data, which Unity also loads, returns false here.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			Resize(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
			return true;
		}
		/// <summary>
		/// An empty array, where Unity returns the encoded image.
		/// </summary>
		public byte[] EncodeToPNG() => new byte[0];
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public void Release() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>
		/// The pivot and pixelsPerUnit arguments are ignored, where Unity keeps both on the sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
	}

	public class Font : Object { }

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public RectOffset border { get; set; } = new RectOffset();
		public RectOffset padding { get; set; } = new RectOffset();
		public float fixedWidth { get; set; }
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			fixedWidth = other.fixedWidth;
		}
	}

	public class GUISkin
	{
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
		public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle();
	}

	// Immediate-mode GUI: nothing is drawn.
	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
	}
}
