// Stand-in for Unity's rendering types (Camera, Renderer and its kinds, Material, Shader, Texture, Texture2D, RenderTexture,
// Sprite, Font): they keep their values and draw nothing. Camera converts between screen, viewport and world with plain maths.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, Default = 7 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum SpriteMeshType { FullRect = 0, Tight = 1 }
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture { get; set; }
		public bool allowHDR { get; set; }
		public bool allowMSAA { get; set; }
		public bool useOcclusionCulling { get; set; } = true;
		public int targetDisplay { get; set; }
		float _aspect = -1f;
		public float aspect { get => _aspect > 0f ? _aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => _aspect = value; }
		public void ResetAspect() { _aspect = -1f; }
		public Rect pixelRect { get => new Rect(rect.x * ScreenW, rect.y * ScreenH, rect.width * ScreenW, rect.height * ScreenH); set => rect = new Rect(value.x / ScreenW, value.y / ScreenH, value.width / ScreenW, value.height / ScreenH); }
		public int pixelWidth => (int)(rect.width * ScreenW);
		public int pixelHeight => (int)(rect.height * ScreenH);
		float ScreenW => targetTexture != null ? targetTexture.width : Screen.width;
		float ScreenH => targetTexture != null ? targetTexture.height : Screen.height;
		/// <summary>How many times Render() was called.</summary>
		public int renderCount { get; private set; }

		/// <summary>The enabled camera tagged MainCamera (else the first enabled camera); when the loaded scenes hold none,
		/// a blank "Main Camera" is made, since every scene of the game had one.</summary>
		public static Camera main
		{
			get
			{
				var all = FindObjectsOfType<Camera>();
				foreach (var c in all) if (c.CompareTag("MainCamera")) return c;
				if (all.Length > 0) return all[0];
				var go = new GameObject("Main Camera");
				go.tag = "MainCamera";
				return go.AddComponent<Camera>();
			}
		}
		public static Camera current => main;
		public static Camera[] allCameras => FindObjectsOfType<Camera>();
		public static int allCamerasCount => allCameras.Length;

		public void Render() { renderCount++; }
		public void RenderWithShader(Shader shader, string replacementTag) { renderCount++; }

		Vector3 Pos => transform != null ? transform.position : Vector3.zero;
		Quaternion Rot => transform != null ? transform.rotation : Quaternion.identity;
		float HalfHeightAt(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeightAt(v.z);
			var local = new Vector3((v.x * 2f - 1f) * hh * aspect, (v.y * 2f - 1f) * hh, v.z);
			return Pos + Rot * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			var local = Quaternion.Inverse(Rot) * (w - Pos);
			float hh = HalfHeightAt(local.z);
			if (Mathf.Abs(hh) < 1E-08f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (hh * aspect) * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.width > 0 ? (p.x - r.x) / r.width : 0f, r.height > 0 ? (p.y - r.y) / r.height : 0f, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), Rot * Vector3.forward);
			return new Ray(Pos, ViewportToWorldPoint(new Vector3(v.x, v.y, 1f)) - Pos);
		}
		public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
	}

	public class Renderer : Component
	{
		Material[] _shared = new Material[0];
		bool _instanced;
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get => Mathf.Max(0, LayerMask.NameToLayer(sortingLayerName)); set => sortingLayerName = LayerMask.LayerToName(value); }
		public bool receiveShadows { get; set; } = true;
		public virtual Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
		public Material sharedMaterial { get => _shared.Length > 0 ? _shared[0] : null; set { _shared = new[] { value }; _instanced = false; } }
		public Material[] sharedMaterials { get => (Material[])_shared.Clone(); set { _shared = value ?? new Material[0]; _instanced = false; } }
		// As Unity: asking for material(s) gives this renderer its own copies of the shared ones.
		void Instance()
		{
			if (_instanced) return;
			if (_shared.Length == 0) _shared = new[] { new Material(Shader.Find("Standard")) };
			else for (int i = 0; i < _shared.Length; i++) if (_shared[i] != null) _shared[i] = new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
			_instanced = true;
		}
		public Material material { get { Instance(); return _shared[0]; } set { _shared = new[] { value }; _instanced = true; } }
		public Material[] materials { get { Instance(); return (Material[])_shared.Clone(); } set { _shared = value ?? new Material[0]; _instanced = true; } }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public Vector2 size { get => sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero; set { } }
		public override Bounds bounds
		{
			get
			{
				var pos = transform != null ? transform.position : Vector3.zero;
				if (sprite == null) return new Bounds(pos, Vector3.zero);
				var b = sprite.bounds; var s = transform != null ? transform.lossyScale : Vector3.one;
				return new Bounds(pos + Vector3.Scale(b.center, s), Vector3.Scale(b.size, s));
			}
		}
	}

	public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4 }
	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode { get; set; }
		public float lengthScale { get; set; } = 2f;
		public float maxParticleSize { get; set; } = 0.5f;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
		static readonly List<string> _idNames = new List<string>();
		public bool isSupported => true;
		public int renderQueue { get; set; } = 2000;
		public int maximumLOD { get; set; } = -1;
		public static int globalMaximumLOD { get; set; } = -1;
		/// <summary>Every name gives a shader of that name (the same one each time).</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (_shaders)
			{
				if (!_shaders.TryGetValue(name, out var s)) _shaders[name] = s = new Shader { name = name, renderQueue = name.Contains("Transparent") || name.Contains("Particles") || name.StartsWith("Sprites") || name.StartsWith("Spine") ? 3000 : 2000 };
				return s;
			}
		}
		public static int PropertyToID(string name)
		{
			lock (_ids)
			{
				if (!_ids.TryGetValue(name, out int id)) { id = _idNames.Count; _ids[name] = id; _idNames.Add(name); }
				return id;
			}
		}
		internal static string IDToName(int id) { lock (_ids) return id >= 0 && id < _idNames.Count ? _idNames[id] : "#" + id; }
		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalColor(string name, Color value) { }
		public static void SetGlobalTexture(string name, Texture value) { }
	}

	public class Material : Object
	{
		Shader _shader;
		int _renderQueue = -1;
		readonly Dictionary<string, object> _props = new Dictionary<string, object>();
		readonly HashSet<string> _keywords = new HashSet<string>();

		public Material() : this(Shader.Find("Standard")) { }
		public Material(Shader shader) { _shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			_shader = source._shader; _renderQueue = source._renderQueue; name = source.name;
			foreach (var kv in source._props) _props[kv.Key] = kv.Value;
			_keywords.UnionWith(source._keywords);
		}
		internal override Object CopyObject(Transform parent) => new Material(this) { name = name + "(Clone)" };

		public Shader shader { get => _shader; set => _shader = value; }
		public int renderQueue { get => _renderQueue >= 0 ? _renderQueue : (_shader != null ? _shader.renderQueue : 2000); set => _renderQueue = value; }
		public int passCount => 1;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
		public string[] shaderKeywords { get => _keywords.ToArray(); set { _keywords.Clear(); if (value != null) _keywords.UnionWith(value); } }

		T Get<T>(string name, T fallback) => _props.TryGetValue(name, out var v) && v is T t ? t : fallback;
		public bool HasProperty(string name) => true;
		public bool HasProperty(int nameID) => true;
		public void SetFloat(string name, float value) => _props[name] = value;
		public void SetFloat(int nameID, float value) => SetFloat(Shader.IDToName(nameID), value);
		public float GetFloat(string name) => Get(name, 0f);
		public float GetFloat(int nameID) => GetFloat(Shader.IDToName(nameID));
		public void SetInt(string name, int value) => _props[name] = (float)value;
		public void SetInt(int nameID, int value) => SetInt(Shader.IDToName(nameID), value);
		public int GetInt(string name) => (int)GetFloat(name);
		public int GetInt(int nameID) => GetInt(Shader.IDToName(nameID));
		public void SetColor(string name, Color value) => _props[name] = value;
		public void SetColor(int nameID, Color value) => SetColor(Shader.IDToName(nameID), value);
		public Color GetColor(string name) => Get(name, Color.white);
		public Color GetColor(int nameID) => GetColor(Shader.IDToName(nameID));
		public void SetVector(string name, Vector4 value) => _props[name] = value;
		public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IDToName(nameID), value);
		public Vector4 GetVector(string name) => Get(name, Vector4.zero);
		public Vector4 GetVector(int nameID) => GetVector(Shader.IDToName(nameID));
		public void SetTexture(string name, Texture value) => _props[name] = value;
		public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IDToName(nameID), value);
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public Texture GetTexture(int nameID) => GetTexture(Shader.IDToName(nameID));
		public void SetTextureOffset(string name, Vector2 value) => _props[name + "_ST.offset"] = value;
		public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector2.zero);
		public void SetTextureScale(string name, Vector2 value) => _props[name + "_ST.scale"] = value;
		public Vector2 GetTextureScale(string name) => Get(name + "_ST.scale", Vector2.one);
		public void EnableKeyword(string keyword) => _keywords.Add(keyword);
		public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
		public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
		public void CopyPropertiesFromMaterial(Material mat) { foreach (var kv in mat._props) _props[kv.Key] = kv.Value; }
		public bool SetPass(int pass) => true;
	}

	public class Texture : Object
	{
		protected int _width, _height;
		public virtual int width { get => _width; set => _width = value; }
		public virtual int height { get => _height; set => _height = value; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public Vector2 texelSize => new Vector2(_width > 0 ? 1f / _width : 0f, _height > 0 ? 1f / _height : 0f);
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; } = 1;
		public bool alphaIsTransparency { get; set; }

		Texture2D() : this(2, 2) { } // a blank asset (Resources placeholder)
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipmap) { Init(width, height, textureFormat); }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipmap, bool linear) { Init(width, height, textureFormat); }
		void Init(int w, int h, TextureFormat f) { _width = Math.Max(0, w); _height = Math.Max(0, h); format = f; _pixels = new Color[_width * _height]; }
		internal override Object CopyObject(Transform parent) { var t = (Texture2D)MemberwiseClone(); t._pixels = (Color[])_pixels.Clone(); t.name = name + "(Clone)"; return t; }

		public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); return t; } }
		public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray()); return t; } }

		public Color GetPixel(int x, int y) { if (_width == 0 || _height == 0) return Color.clear; x = Mathf.Clamp(x, 0, _width - 1); y = Mathf.Clamp(y, 0, _height - 1); return _pixels[y * _width + x]; }
		public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * _width), (int)(v * _height));
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < _width && y < _height) _pixels[y * _width + x] = color; }
		public Color[] GetPixels() => (Color[])_pixels.Clone();
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors) { if (colors != null) Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length)); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		public Color32[] GetPixels32() => _pixels.Select(c => (Color32)c).ToArray();
		public void SetPixels32(Color32[] colors) { if (colors != null) for (int i = 0; i < Math.Min(colors.Length, _pixels.Length); i++) _pixels[i] = colors[i]; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { Init(width, height, format); return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Init(width, height, format); return true; }
		/// <summary>Copies from RenderTexture.active (which holds no image, so the pixels become clear).</summary>
		public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int j = 0; j < (int)source.height; j++) for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.clear);
		}
		/// <summary>Reads the size from PNG or JPEG data; the pixels stay blank.</summary>
		public bool LoadImage(byte[] data) => LoadImage(data, false);
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				Init(w, h, TextureFormat.RGBA32); return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 8 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte m = data[i + 1]; int len = (data[i + 2] << 8) | data[i + 3];
					if (m >= 0xC0 && m <= 0xC3) { Init((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6], TextureFormat.RGB24); return true; }
					i += 2 + len;
				}
			}
			return false;
		}
		public bool LoadRawTextureData(byte[] data) => data != null;
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool useMipMap { get; set; }
		public int antiAliasing { get; set; } = 1;
		bool _created;
		RenderTexture() : this(256, 256, 0) { } // a blank asset
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { _width = width; _height = height; this.depth = depth; this.format = format; }
		public bool Create() { _created = true; return true; }
		public void Release() { _created = false; }
		public bool IsCreated() => _created;
		public void DiscardContents() { }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) => new RenderTexture(width, height, depthBuffer, format);
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		/// <summary>In pixels from the rect's bottom-left corner, as Unity's.</summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			// pivot is given normalised (0..1) and kept in pixels
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f, border = border, name = texture != null ? texture.name : "" };
		}
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public bool dynamic => true;
		public int fontSize { get; set; } = 16;
		public int ascent => fontSize;
		public int lineHeight => fontSize;
		public Material material { get; set; }
		public string[] fontNames { get; set; } = new string[0];
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
		public bool HasCharacter(char c) => true;
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
	}
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
}
