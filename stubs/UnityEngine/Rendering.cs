// Stand-in for UnityEngine's rendering components (not Unity's code): nothing is drawn. Renderers keep their
// materials and work out their bounds from the transform, materials keep their properties in a table, cameras
// keep their settings and project with a simple pinhole (or orthographic) model, lights and render settings
// keep their values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		internal static readonly Dictionary<int, object> globals = new Dictionary<int, object>();
		public int maximumLOD = 600;

		/// <summary>
		/// Any name gives a shader here, made on first request and shared after that, while Unity's
		/// Shader.Find returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
			return s;
		}
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}
		public static void SetGlobalFloat(string name, float value) => globals[PropertyToID(name)] = value;
		public static void SetGlobalFloat(int id, float value) => globals[id] = value;
		public static float GetGlobalFloat(string name) => globals.TryGetValue(PropertyToID(name), out var v) && v is float f ? f : 0f;
		public static void SetGlobalVector(string name, Vector4 value) => globals[PropertyToID(name)] = value;
		public static Vector4 GetGlobalVector(string name) => globals.TryGetValue(PropertyToID(name), out var v) && v is Vector4 f ? f : default;
	}

	public class Material : Object
	{
		Dictionary<int, object> properties = new Dictionary<int, object>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			properties = new Dictionary<int, object>(source.properties);
		}
		internal override Object CloneObject()
		{
			var m = (Material)base.CloneObject();
			m.properties = new Dictionary<int, object>(properties);
			return m;
		}
		T Get<T>(int id) => properties.TryGetValue(id, out var v) && v is T t ? t : default;

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetFloat(string name, float value) => properties[Shader.PropertyToID(name)] = value;
		public void SetFloat(int id, float value) => properties[id] = value;
		public float GetFloat(string name) => Get<float>(Shader.PropertyToID(name));
		public float GetFloat(int id) => Get<float>(id);
		public void SetColor(string name, Color value) => properties[Shader.PropertyToID(name)] = value;
		public Color GetColor(string name) => Get<Color>(Shader.PropertyToID(name));
		public void SetVector(string name, Vector4 value) => properties[Shader.PropertyToID(name)] = value;
		public Vector4 GetVector(string name) => Get<Vector4>(Shader.PropertyToID(name));
		public void SetMatrix(string name, Matrix4x4 value) => properties[Shader.PropertyToID(name)] = value;
		public Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(Shader.PropertyToID(name));
		public void SetTexture(string name, Texture value) => properties[Shader.PropertyToID(name)] = value;
		public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name));
		/// <summary>
		/// Always true, and nothing is bound, while Unity's SetPass activates the pass for
		/// immediate drawing and can return false.
		/// </summary>
		public bool SetPass(int pass) => true;
	}

	public sealed class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public Bounds bounds;
		public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public void RecalculateBounds()
		{
			bounds = verts.Length == 0 ? new Bounds() : new Bounds(verts[0], Vector3.zero);
			foreach (var v in verts) bounds.Encapsulate(v);
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public sealed class Sprite : Object { }

	public class Renderer : Component
	{
		[SerializeField] bool enabledValue = true;
		[SerializeField] Material sharedMaterialValue;
		[NonSerialized] Material instance;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

		public bool enabled { get => enabledValue; set => enabledValue = value; }
		public Material sharedMaterial { get => sharedMaterialValue; set => sharedMaterialValue = value; }
		/// <summary>On first read the renderer takes its own copy of the shared material, as Unity does.</summary>
		public Material material
		{
			get
			{
				if (sharedMaterialValue != null && !ReferenceEquals(sharedMaterialValue, instance))
				{
					instance = (Material)Instantiate(sharedMaterialValue);
					instance.name = sharedMaterialValue.name + " (Instance)";
					sharedMaterialValue = instance;
				}
				return sharedMaterialValue;
			}
			set => sharedMaterialValue = value;
		}
		/// <summary>The world box around the mesh (a unit cube when there is none) moved, turned and scaled by the transform.</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
				Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Bounds b = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 lo = local.min, hi = local.max;
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				}
				return b;
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public Vector2 size = new Vector2(1f, 1f);
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;
	}

	public sealed class LODGroup : Component
	{
		LOD[] lods = new LOD[0];
		public void SetLODs(LOD[] value) => lods = (LOD[])value.Clone();
		public LOD[] GetLODs() => (LOD[])lods.Clone();
	}

	public sealed class Cloth : Component
	{
		public bool enabled = true;
		public Vector3 externalAcceleration;
	}

	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public sealed class Canvas : Behaviour
	{
		public bool pixelPerfect;
	}

	public sealed class Camera : Behaviour
	{
		// The screen size when no target texture is set.
		const int screenWidth = 1920, screenHeight = 1080;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		float? aspectValue;

		/// <summary>The first enabled, active camera tagged "MainCamera".</summary>
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

		/// <summary>
		/// With no target texture the size is always 1920 by 1080, while Unity uses the real screen
		/// size and the camera's viewport rect.
		/// </summary>
		public int pixelWidth => targetTexture != null ? targetTexture.width : screenWidth;
		public int pixelHeight => targetTexture != null ? targetTexture.height : screenHeight;
		public float aspect { get => aspectValue ?? (float)pixelWidth / pixelHeight; set => aspectValue = value; }
		public RenderTexture activeTexture => targetTexture;

		/// <summary>Nothing is drawn: a target texture is filled with the background colour.</summary>
		public void Render()
		{
			if (targetTexture == null) return;
			var px = targetTexture.Pixels;
			for (int i = 0; i < px.Length; i++) px[i] = backgroundColor;
		}

		// Half the view's height and width at distance z in front of the camera.
		Vector2 HalfSize(float z)
		{
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfSize(local.z);
			return new Vector3(0.5f + local.x / (2f * half.x), 0.5f + local.y / (2f * half.y), local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfSize(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}

	public static class RenderSettings
	{
		public static Color ambientSkyColor, ambientEquatorColor, ambientGroundColor, fogColor;
		public static float fogStartDistance, fogEndDistance;

		// Clears what the rendering stand-in keeps between runs (called by Engine.Reset).
		internal static void Reset()
		{
			ambientSkyColor = ambientEquatorColor = ambientGroundColor = fogColor = default;
			fogStartDistance = fogEndDistance = 0f;
			Shader.globals.Clear();
			QualitySettings.vSyncCount = 1;
			RenderTexture.active = null;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Experimental.Rendering { internal static class NamespaceAnchor { } }
